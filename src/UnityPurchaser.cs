/*
 * Reads the localized price strings from Store on Start and starts the remove-ads purchase. Only
 * the callback changes UserData.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// In-app purchases through the store. Only a paid answer removes the ads.
/// </summary>
public class UnityPurchaser : Singleton<UnityPurchaser>
{
    public string RemoveAdsProductId = "removeads";
    public string[] localPrice;

    void Start()
    {
        // The entries keep the order of Store.Products.
        localPrice = Store.Products.Select(p => p.localizedPriceString).ToArray();
    }

    public void BuyRemoveAds()
    {
        Store.InitiatePurchase(RemoveAdsProductId, (productId, paid) =>
        {
            if (!paid)
            {
                Singleton<UIManager>.Instance.ShowNotify("Purchase failed, try again later", NotifyType.AutoHide);
                return;
            }
            UserData data = Singleton<DataManager>.Instance._UserData;
            data.removeads = true;
            // Saved at once so that removeads survives a restart; the UI is not refreshed here.
            Singleton<DataManager>.Instance.SaveData(data, Singleton<DataManager>.Instance.UserDataFile);
            Singleton<UIManager>.Instance.ShowNotify("Ads have been removed ", NotifyType.AutoHide);
        });
    }
}
