/// <summary>
/// One leaderboard row as dreamlo returns it: name|score|id.
/// </summary>
public class Score
{
    public string playerName;
    public int score;
    public long id;
}
