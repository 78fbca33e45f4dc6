/// <summary>
/// Enum of UI layers; Menu is 0, so default(Layer) is Menu.
/// </summary>
public enum Layer
{
    Menu,
    Exit,
    Shop
}
