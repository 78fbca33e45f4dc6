/// <summary>
/// Enum of run states; Playing is 0, so a new field starts as Playing.
/// </summary>
public enum GameState
{
    Playing,
    Pause,
    End
}
