using UnityEngine;

/// <summary>
/// Spawns a ParMouseClicked particle where a touch begins; it is gone after a second.
/// </summary>
public class ClickEffect : MonoBehaviour
{
    public GameObject parClicked;

    void Update()
    {
        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch touch = Input.GetTouch(i);
            if (touch.phase.Equals(TouchPhase.Began))
            {
                Vector3 pos = Camera.main.ScreenToWorldPoint(touch.position);
                GameObject go = Instantiate(parClicked, new Vector3(pos.x, pos.y, 0f), Quaternion.identity);
                Destroy(go, 1f);
            }
        }
    }
}
