/*
 * The server catalogue wrapper; DataManager starts it with an empty SongList before it fetches.
 */
using System.Collections.Generic;

[System.Serializable]
public class SongListSrvs
{
    public List<SongJsonSrv> SongList;
}
