/*
 * Uses the same launch, pull, fade and removal as parcontrol. The launch is also scaled by
 * GameSetting.perfectSpeed and the pull is 1.2 times stronger.
 */
using UnityEngine;

public class parperfectcontrol : MonoBehaviour
{
    public Rigidbody2D rb;
    public SpriteRenderer spriteRenderer;
    private float rndX, rndY;
    private float speedByTime = 0;
    private void Start()
    {
        Fall();
    }

    private void Fall()
    {
        // At a time scale of 1 or less the divisor is 1, otherwise twice the time scale, which
        // weakens the pull at high speeds.
        if (Time.timeScale <= 1) { speedByTime = 1; }
        else if (Time.timeScale > 1) { speedByTime = 2 * Time.timeScale; }
        float rnd = Random.Range(0f, 1f);

        rndX = 0;

        if (rnd >= .5f)
        {
            // With VeloXMax 10 this gives 6, 7 or 8, and the sign comes from the coin flip above.
            rndX = Mathf.Floor(Random.Range(.6f, 0.85f) * GameSetting.VeloXMax);
        }
        else
        {
            rndX = -Mathf.Floor(Random.Range(.6f, 0.85f) * GameSetting.VeloXMax);

        }
        rndY = Random.Range(20f, 30f);
        rb.velocity = new Vector2(rndX, rndY) * GameSetting.perfectSpeed * GameSetting.particleSpeed * Time.deltaTime;
    }

    private void Update()
    {
        // 5 * 120 / 100 is a pull of 6 per second before the time-scale divisor.
        rb.velocity -= new Vector2(0, 5) * 120 / 100 * Time.deltaTime * (GameSetting.particleNormalSpeed / speedByTime);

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
