/// <summary>
/// A per-player song record; FacebookController sums its highScore values for a missing board row.
/// </summary>
[System.Serializable]
public class SongJson
{
    public int index;
    public string displayName;
    public string song;
    public int ads;
    public int price;
    public bool bought;
    public int highScore;
    public int perfectPercent;
    public bool downloaded;
}
