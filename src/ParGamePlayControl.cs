/*
 * Places a UI particle at a random x near the bottom with random scale, alpha and rising speed. It
 * then climbs and fades each frame, and is destroyed above y 450 or once alpha drops below 10.
 */
using UnityEngine;
using UnityEngine.UI;

public class ParGamePlayControl : MonoBehaviour
{
    public Image img;
    private float rndSpeedY, rndOpacity, rndScale;
    void Start()
    {
        rndScale = Random.Range(0.6f, 1f);
        rndOpacity = Random.Range(50f, 100f);
        rndSpeedY = Random.Range(0.2f, 0.8f);
        transform.GetComponent<RectTransform>().anchoredPosition = new Vector3(Random.Range(-200, 200), -100, 0);
        transform.GetComponent<RectTransform>().localScale = new Vector3(rndScale, rndScale, rndScale);
        transform.GetComponent<Image>().color = new Color32(255, 255, 255, (byte)(rndOpacity));
    }

    void Update()
    {
        transform.position += new Vector3(0, rndSpeedY) * Time.deltaTime;
        if (transform.position.y > 450 || rndOpacity < 10)
        {
            Destroy(gameObject);
        }
        // Alpha falls 10 per second, so a start of 50 to 100 reaches the cut-off after 4 to 9
        // seconds.
        rndOpacity -= 10 * Time.deltaTime;
        img.color = new Color32(255, 255, 255, (byte)(rndOpacity));


    }
}
