/// <summary>
/// A serializable class with no fields, so an instance carries no data.
/// </summary>
[System.Serializable]
public class MetaCollection
{
}
