/// <summary>
/// A shop bar record; BarDefine finds it in ShopData.BlockBar with IndexOf.
/// </summary>
[System.Serializable]
public class BarJson
{
    public string name;
    public string display;
    public int ads;
    public bool bought;
    public bool equiped;
}
