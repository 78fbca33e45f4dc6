/*
 * Launches a Rigidbody2D particle once, sending it up and to a random side. Update then adds its
 * own downward pull each frame. It fades once within 0.5 of GameSetting.GameEnd and is destroyed 1
 * unit below it.
 */
using UnityEngine;

public class parcontrol : MonoBehaviour
{
    public SpriteRenderer spriteRenderer;
    public Rigidbody2D rb;
    private float rndX, rndY;
    private float speedByTime = 0;
    private void Start()
    {
        Fall();
    }

    private void Fall()
    {
        // At a time scale of 1 or less the divisor is 1, otherwise twice the time scale; at time
        // scale 2 the pull in Update is divided by 4.
        if (Time.timeScale <= 1) { speedByTime = 1; }
        else if (Time.timeScale>1) { speedByTime = 2 * Time.timeScale; }
        float rnd = Random.Range(0f, 1f);

        rndX = 0;

        if (rnd >= .5f)
        {
            // Takes the floor of 60 to 85 percent of VeloXMax; with VeloXMax 10 the speed is 6, 7
            // or 8, and a coin flip picks the sign.
            rndX = Mathf.Floor(Random.Range(0.6f, 0.85f) * GameSetting.VeloXMax);
        }
        else
        {
            rndX = -Mathf.Floor(Random.Range(0.6f, 0.85f) * GameSetting.VeloXMax);

        }
        rndY = Random.Range(20f, 30f);
        // The launch speed is scaled by the Start frame's deltaTime, so it depends on how long
        // that frame took.
        rb.velocity = new Vector2(rndX, rndY) * GameSetting.particleSpeed * Time.deltaTime;
    }

    private void Update()
    {
        rb.velocity -= new Vector2(0, 5) * Time.deltaTime * (GameSetting.particleNormalSpeed / speedByTime);

        if (transform.position.y <= GameSetting.GameEnd + 0.5f)
        {
            spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, spriteRenderer.color.a - 1.5f * Time.deltaTime);
        }
        if (transform.position.y <= GameSetting.GameEnd - 1f)
        {
            Destroy(gameObject);
        }
    }
}
