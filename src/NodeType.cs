/// <summary>
/// Enum of node kinds; Normal is 0 and so the default value.
/// </summary>
public enum NodeType
{
    Normal,
    Gift,
    Mini,
    Big
}
