using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A bar of the shop list; tapping a bought bar equips it.
/// </summary>
public class BarDefine : MonoBehaviour
{
    public BarJson Data;
    public Text txtName;
    public Text txtStatus;
    public Button btnEquip;

    public void SetUI()
    {
        txtName.text = Data.display;
        txtStatus.text = Data.equiped ? "Equiped" : Data.bought ? "Bought" : "Locked";
        btnEquip.onClick.RemoveAllListeners();
        btnEquip.onClick.AddListener(() =>
        {
            if (Data.bought)
            {
                Singleton<DataManager>.Instance.HandleEquipedClicked(Singleton<DataManager>.Instance._ShopData.BlockBar.IndexOf(Data));
            }
        });
    }
}
