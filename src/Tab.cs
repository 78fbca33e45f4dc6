/// <summary>
/// Enum of menu tabs; Music is 0, so default(Tab) is Music.
/// </summary>
public enum Tab
{
    Music,
    Bar,
    Background,
    Ranking,
    Setting
}
