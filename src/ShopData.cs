using System.Collections.Generic;

/// <summary>
/// The bars and backgrounds of the shop, kept as JSON in DataManager.ShopDataFile.
/// </summary>
[System.Serializable]
public class ShopData
{
    public List<BarJson> BlockBar;
    public List<BackgroundJson> Background;
}
