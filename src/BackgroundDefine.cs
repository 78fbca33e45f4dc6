using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A background of the shop list.
/// </summary>
public class BackgroundDefine : MonoBehaviour
{
    public BackgroundJson Data;
    public Text txtName;
    public Text txtStatus;

    public void SetUI()
    {
        txtName.text = Data.display;
        txtStatus.text = Data.equiped ? "Equiped" : Data.bought ? "Bought" : "Locked";
    }
}
