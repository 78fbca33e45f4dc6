/// <summary>
/// The screens GameController toggles; the names must match the strings that ChangeScene passes to
/// Enum.Parse.
/// </summary>
public enum SceneUI
{
    Loading,
    Menu,
    Game,
    Downloading
}
