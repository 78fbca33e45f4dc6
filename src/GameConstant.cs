/// <summary>
/// PlayerPrefs keys of the settings.
/// </summary>
public static class GameConstant
{
    public static string sensitivity = "sensitivity";
    public static string soundVolumn = "soundVolumn";
    public static string musicVolumn = "musicVolumn";
}
