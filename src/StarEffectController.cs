using UnityEngine;
using UnityEngine.UI;

public class StarEffectController : MonoBehaviour
{
    private float rndScale, rndOpacity, rndSpeedY, timer;
    void Start()
    {
        timer = 0;
        rndScale = Random.Range(0.6f, 1f);
        rndOpacity = Random.Range(90, 255);

        transform.GetComponent<RectTransform>().anchoredPosition = new Vector3(Random.Range(-200, 200), Random.Range(-100, 300), 0);
        transform.GetComponent<RectTransform>().localScale = new Vector3(0, 0, 0);
        transform.GetComponent<Image>().color = new Color32(255, 255, 255, (byte)(rndOpacity));
    }

    void Update()
    {
        timer += Time.deltaTime;

        // Scale grows 1.6 per second to 0.8 at half a second, then shrinks at the same rate back
        // to zero by one second, when it is removed.
        if (timer > 1)
        {
            Destroy(gameObject);
        }
        else if (timer < 0.5f)
        {
            transform.GetComponent<RectTransform>().localScale += new Vector3(0.2f, 0.2f, 0.2f) * 8f * Time.deltaTime;
        }
        else
        {
            transform.GetComponent<RectTransform>().localScale -= new Vector3(0.2f, 0.2f, 0.2f) * 8f * Time.deltaTime;
        }
    }
}
