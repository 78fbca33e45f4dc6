/// <summary>
/// A row of the friends' board; it shows what a world row shows.
/// </summary>
public class FriendScoreDefine : WorldScoreDefine
{
}
