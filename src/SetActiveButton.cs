using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Switches a tab button between its selected and unselected look.
/// </summary>
public class SetActiveButton : MonoBehaviour
{
    public Color activeColor = Color.white;
    public Color inactiveColor = new Color(1f, 1f, 1f, 0.5f);

    public void SetActive()
    {
        GetComponent<Image>().color = activeColor;
    }

    public void SetInActive()
    {
        GetComponent<Image>().color = inactiveColor;
    }
}
