/*
 * Drags the bar sideways with touch and copies its position into BlockBarPos every frame. On Began
 * and Ended the gap between the bar and the finger's world point is stored as offset, so a new
 * drag does not snap the bar's centre to the finger. On Moved the finger point plus offset is
 * pushed away from x = 2.7 by GameSetting.Sensitivity, then clamped to 1.95 either side of the
 * camera x read in OnEnable. OnDisable resets the stored position and offset.
 */
using UnityEngine;

public class BlockBarMovement : Singleton<BlockBarMovement>
{
    public GameObject BlockBar;
    private Vector3 screenPoint;
    private Vector3 offset;
    private Vector3 blockBarPos;
    private int count;
    private float direction;
    Vector3 curPosition;
    Vector3 tarPosition;
    Vector3 posW;

    public Vector3 BlockBarPos { get => blockBarPos; set => blockBarPos = value; }

    float MinX;
    float MaxX;
    void Start()
    {
        blockBarPos = BlockBar.transform.position;
        // With multi-touch off, the loop in Update normally sees a single finger.
        Input.multiTouchEnabled = false;
    }

    private void OnEnable()
    {
        // The bounds are read only when the component is enabled, so later camera moves do not
        // shift them.
        MinX = Camera.main.transform.position.x - 1.95f;
        MaxX = Camera.main.transform.position.x + 1.95f;
    }

    private void OnDisable()
    {
        blockBarPos = new Vector3(2.8f, -2.75f);
        offset = new Vector3(0, 0, 0);
    }

    public void Update()
    {

        for (int i = 0; i < Input.touchCount; i++)
        {
            var fingerTouch = Input.GetTouch(i);
            Vector3 touchPos = fingerTouch.position;
            posW = Camera.main.ScreenToWorldPoint(touchPos);

            if (fingerTouch.phase.Equals(TouchPhase.Began))
            {
                offset = BlockBar.transform.position - posW;
            }
            if (fingerTouch.phase.Equals(TouchPhase.Moved))
            {
                curPosition = posW + offset;
                // Either branch works out to curPosition.x + (curPosition.x - 2.7) * Sensitivity;
                // with Sensitivity 0.5 and curPosition.x 3.0 the target is 3.15.
                if (BlockBar.transform.position.x >= 2.7f)
                {
                    tarPosition = new Vector3(curPosition.x + (curPosition.x - 2.7f) * GameSetting.Sensitivity, -2.75f, 0);
                }
                else
                {
                    tarPosition = new Vector3(curPosition.x - (2.7f - curPosition.x) * GameSetting.Sensitivity, -2.75f, 0);
                }
                BlockBar.transform.position = new Vector3(Mathf.Clamp(tarPosition.x, MinX, MaxX), -2.75f, 0);
            }
            if (fingerTouch.phase.Equals(TouchPhase.Ended))
            {
                offset = BlockBar.transform.position - posW;
            }
        }

        blockBarPos = BlockBar.transform.position;

    }
}
