/// <summary>
/// Enum held in DataManager._Scene; Menu is 0, so it is the default.
/// </summary>
public enum Scene
{
    Menu,
    Game
}
