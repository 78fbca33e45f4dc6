using UnityEngine;

/// <summary>
/// Opens the diamond shop panel with the player's diamonds.
/// </summary>
public class ShopIAPController : Singleton<ShopIAPController>
{
    public GameObject ShopPanel;

    public void ShowIAPShop(UserData data)
    {
        ShopPanel.SetActive(true);
        Singleton<UIManager>.Instance.ShowPlayerData(data);
        Singleton<EventsTracking>.Instance.Send_iap_impression(Singleton<EventsTracking>.Instance.GetSession());
    }
}
