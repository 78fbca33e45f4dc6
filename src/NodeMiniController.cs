/*
 * Launches a mini note from just above the block bar with a random sideways speed and a shared
 * upward speed. Update pulls it down, clamps x to 0.2–4.8 and destroys it at GameEnd. A catch
 * there within 0.3 of the bar counts as perfect and within 1 as a score, and both play a sound. A
 * "Zone" trigger bounces it back.
 */
using UnityEngine;
public class NodeMiniController : MonoBehaviour
{
    Rigidbody2D rb;
    public bool fall;
    float rndX;
    float rndY;
    Vector2 v2Pos;

    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        Move();
    }
    void Move()
    {
        Vector3 trns = BlockBarMovement.Instance.BlockBarPos;
        trns.y += .1f;
        transform.position = trns;
        float randomValue = Random.Range(0f, 1f);
        rndX = 0;
        if (randomValue >= .5)
        {
            // A whole number from 0 to 75, with its sign chosen by the coin flip above.
            rndX = Mathf.Floor(Random.Range(.0f, 1f) * 75);
        }
        else
        {
            rndX = -Mathf.Floor(Random.Range(.0f, 1f) * 75);
        }
        rndY = GameSetting.VeloYMini;
        // GameSetting.VeloYMini is shared, so each later mini launches 60 lower than the one
        // before.
        GameSetting.VeloYMini -= 60;
        // The launch velocity is scaled by the frame time at spawn: with 600 and 1/60 s, y is 600
        // * 0.7 / 60 = 7.
        rb.velocity = new Vector2(rndX, rndY) * .7f * Time.deltaTime;

    }
    void Update()
    {
        // Steady downward pull of 3.5 units per second squared.
        rb.velocity -= new Vector2(0, 5f) * .7f * Time.deltaTime;
        CheckTriggerBlockBar(BlockBarMovement.Instance.BlockBarPos);
        transform.position = new Vector3(Mathf.Clamp(transform.position.x, 0.2f, 4.8f), transform.position.y, transform.position.z);
        if (transform.position.y <= GameSetting.GameEnd)
        {
            Destroy(this.gameObject);
        }
    }
    void CheckTriggerBlockBar(Vector3 trns)
    {
        // This tests at y <= GameEnd, the same height at which Update destroys the object, and it
        // runs before that check, so a catch is scored first.
        if (transform.position.x <= trns.x + 0.3f
            && transform.position.x >= trns.x - 0.3f
            && transform.position.y <= GameSetting.GameEnd)
        {
            PianoController.Instance.OnPerfectChange(NodeType.Mini, transform.position, 1, 0);
            AudioController.Instance.PlaySound();
            Destroy(this.gameObject);
            return;
        }
        if (transform.position.x <= trns.x + 1
            && transform.position.x >= trns.x - 1f
            && transform.position.y <= GameSetting.GameEnd)
        {
            PianoController.Instance.OnScoreChange(NodeType.Mini, transform.position, 0);
            AudioController.Instance.PlaySound();
            Destroy(this.gameObject);
            return;
        }
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Only reacts at or above FreeFallHeight.
        if (transform.position.y < GameSetting.FreeFallHeight)
            return;
        if (collision.tag == "Zone")
        {
            fall = true;
            v2Pos = rb.velocity;
            v2Pos.y -= 1;
            // For example, velocity (3, 2) becomes (3, 1) and then (-3, -1): it reverses and
            // always heads down.
            rb.velocity = -v2Pos;
        }
    }

}
