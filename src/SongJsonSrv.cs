/// <summary>
/// One song of the server catalogue; the player's progress lives in SongJson.
/// </summary>
[System.Serializable]
public class SongJsonSrv
{
    public int index;
    public string displayName;
    public string song;
    public int ads;
    public int price;
}
