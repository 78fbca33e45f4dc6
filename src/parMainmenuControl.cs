/*
 * Floating menu particle. At start it picks a drift velocity, rotation, size and alpha within the
 * inspector ranges. Each frame it moves, fades alpha by 25 per second and is destroyed once it
 * passes y 4 or leaves x between -3 and 3.
 */
using UnityEngine;
using UnityEngine.UI;

public class parMainmenuControl : MonoBehaviour
{
    public Image img;

    public Transform par;
    [Range(-180, 180)]
    public float rotRange;
    [Range(9, 16)]
    public float sizeRange;
    [Range(100, 210)]
    public float opacityRange;
    [Range(-1, 1)]
    public float rangeX;
    [Range(0, 1.5f)]
    public float rangeY;
    private float rndX, rndY, size, rot, opacity;
    public bool inGame;
    void Start()
    {
        rndX = Random.Range(-rangeX, rangeX);
        rndY = Random.Range(1, rangeY);

        rot = Random.Range(-rotRange, rotRange);
        // Size runs from 9 up to sizeRange and is applied to par's sizeDelta, not to this
        // transform.
        size = Random.Range(9, sizeRange);
        opacity = Random.Range(100, opacityRange);
        transform.rotation = Quaternion.Euler(0, 0, rot);
        par.GetComponent<RectTransform>().sizeDelta = new Vector2(size, size);
        img.color = new Color32(255, 255, 255, (byte)(opacity));
    }

    void Update()
    {
        if (transform.position.y > 4 || transform.position.x < -3 || transform.position.x > 3)
        {
            Destroy(gameObject);
        }
        transform.position += new Vector3(rndX * Time.deltaTime, rndY * Time.deltaTime, 0);

        opacity -= 25 * Time.deltaTime;
        // Snapping to zero keeps the value from going negative before the byte cast. An alpha that
        // starts at 200 reaches the cut-off after 7.6 seconds.
        if (opacity < 10)
        {
            opacity = 0;
        }
        img.color = new Color32(255, 255, 255, (byte)(opacity));

    }
}
