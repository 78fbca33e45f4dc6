using System.Collections.Generic;

/// <summary>
/// The player's saved progress, kept as JSON in DataManager.UserDataFile.
/// </summary>
[System.Serializable]
public class UserData
{
    public int heart;
    public int diamond;
    public List<SongJson> songList;
    public string userID;
    public string userName;
    public bool passedtutorial;
    public bool passedunlook;
    public bool removeads;
}
