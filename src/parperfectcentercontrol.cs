/*
 * Grows from zero at 20 times scale per second and is destroyed after 0.3 seconds, so with scale 1
 * it reaches about 6.
 */
using UnityEngine;

public class parperfectcentercontrol : MonoBehaviour
{
    private float timer = 0;
    public float scale = 1;
    void Start()
    {
        transform.localScale = new Vector3(0, 0, 0);
    }

    void Update()
    {
        timer += Time.deltaTime;
        transform.localScale += new Vector3(scale, scale, scale) * 20f * Time.deltaTime;

        if (timer > 0.3f)
        {
            Destroy(gameObject);
        }
    }
}
