/// <summary>
/// The style passed to UIManager.ShowNotify; AutoHide is 0, the default.
/// </summary>
public enum NotifyType
{
    AutoHide,
    TapToHide,
    ShowShopIAP
}
