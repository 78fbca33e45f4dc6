/// <summary>
/// A shop background record with its bought and equipped flags, saved in ShopData.
/// </summary>
[System.Serializable]
public class BackgroundJson
{
    public string name;
    public string display;
    public int ads;
    public bool bought;
    public bool equiped;
}
