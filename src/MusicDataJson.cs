using System.Collections.Generic;

/// <summary>
/// A song's chart: the notes in the order they appear.
/// </summary>
public class MusicDataJson
{
    public List<NodeDefine> MusicData;
}
