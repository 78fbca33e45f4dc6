/*
 * Leaves a fading trail behind a note. GhostSpriteStart zeroes the timer and picks the trail
 * colour from perfectComboStreak, so a later streak change shows only after GhostColor runs again.
 * Update then drops an unparented copy of the current sprite every spawnInterval seconds, each
 * destroyed after lifeTime.
 */
using UnityEngine;

/// <summary>
/// While enabled, leaves fading copies of the note behind it, coloured by perfectComboStreak.
/// </summary>
public class GhostSprites : MonoBehaviour
{
    public int perfectComboStreak;
    public SpriteRenderer spriteRenderer;
    public float spawnInterval = 0.05f;
    public float lifeTime = 0.3f;
    Color color;
    float timer;

    public void GhostSpriteStart()
    {
        timer = 0f;
        GhostColor();
    }

    /// <summary>
    /// The streak tiers of the note's trail: white, green, purple, orange, red.
    /// </summary>
    public void GhostColor()
    {
        // Streaks 0, 1 and above 5 take the white default; opacity rises with the tier, from 0.6
        // to 0.9.
        switch (perfectComboStreak)
        {
            case 2:
                color = new Color(0, 0.87f, 0.368f, 0.6f);
                break;
            case 3:
                color = new Color(0.89f, 0.231f, 1, 0.7f);
                break;
            case 4:
                color = new Color(1, 0.819f, 0.498f, 0.8f);
                break;
            case 5:
                color = new Color(1, 0.266f, 0.321f, 0.9f);
                break;
            default:
                color = new Color(1, 1, 1, 0.5f);
                break;
        }
    }

    void Update()
    {
        // The timer starts at zero, so the first ghost appears on the first frame. With 0.05 and
        // 0.3, about six ghosts are alive at a time.
        timer -= Time.deltaTime;
        if (timer > 0f)
        {
            return;
        }
        timer = spawnInterval;
        GameObject ghost = new GameObject("Ghost");
        ghost.transform.position = transform.position;
        SpriteRenderer renderer = ghost.AddComponent<SpriteRenderer>();
        renderer.sprite = spriteRenderer.sprite;
        renderer.color = color;
        Destroy(ghost, lifeTime);
    }
}
