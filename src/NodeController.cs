/*
 * Moves one falling note and scores it against the block bar. NodeStart must run first: it picks
 * ghost sprites or a trail, reads speed from GameSetting and enables sprite fades. While playing,
 * Update moves the note down at constant speed between FreeFallHeight and GameHeight. Between 4.25
 * and GameEnd it speeds up and checks the bar, and a note that reaches GameEnd switches the game
 * to End. A hit reports perfect or normal score to PianoController, then NodePooled deactivates
 * the note. NodeDefine is a separate plain record of one note's fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class NodeController : MonoBehaviour
{
    /// <summary>
    /// Alpha removed per 0.1 s step in SmoothChange: from 1 it takes 6 steps (1 - 6 * 0.175 =
    /// -0.05), about 0.6 s.
    /// </summary>
    private float changingStep = 0.175f;
    public int perfectComboStreak;
    public int nodeOrder;
    public int nodeChange;
    private Vector3 v3Pos;
    public Sprite[] NodeSpritesPerfectCombo;
    public SpriteRenderer spriteRenderer;
    public SpriteRenderer childrenSpriteRenderer;
    /// <summary>
    /// Current downward speed in units per second, grown in the lower zone and reset to 0 by
    /// NodePooled.
    /// </summary>
    float velo;
    float veloAfter;
    float time;
    float stretch;
    public TrailRenderer _TrailRenderer;
    public GhostSprites _GhostSprites;
    public TimeBody _TimeBody;
    private bool ShowGhost;
    private bool ShowTrail;
    /// <summary>
    /// Guards SmoothChange: false until NodeStart runs and while a fade is in progress, so fades
    /// never overlap.
    /// </summary>
    private bool call;
    /// <summary>
    /// Notes whose order is above nodeChange get ghost sprites and the rest get a trail; either
    /// effect is only switched on later, in the lower zone.
    /// </summary>
    public void NodeStart()
    {
        if (nodeOrder > nodeChange)
        {
            ShowTrail = false;
            ShowGhost = true;
        }
        else
        {
            ShowTrail = true;
            ShowGhost = false;
        }
        velo = GameSetting.velo;
        time = GameSetting.time;
        spriteRenderer.sortingOrder = nodeOrder;
        v3Pos = transform.position;
        // Scales the acceleration only. For example, stretch 6 and time 2 give veloAfter = 1.25 *
        // 3 * 60 = 225.
        stretch = GameSetting.GameHeight - GameSetting.HeightTool - 4.25f;
        // Added to velo per second in the accelerating zone: the gain of a frame at 60 frames a
        // second, so the note falls in the same time at any frame rate.
        veloAfter = 1.25f * (stretch / time) * 60f;
        call = true;
    }
    /// <summary>
    /// Cross-fades to the sprite for the current streak: the child renderer shows the target while
    /// this renderer fades out in changingStep steps. Then this renderer takes the target sprite
    /// and its alpha goes back to 1.
    /// </summary>
    public IEnumerator SmoothChange()
    {
        var targetsprite = GetTargetSprite(perfectComboStreak);
        // Sprites are compared by name. A fully transparent note or a running fade (call false)
        // leaves the sprite unchanged.
        if (spriteRenderer.sprite.name.Equals(targetsprite.name)
            || spriteRenderer.color.a <= 0
            || !call)
        { yield break; }
        var tempColor = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, 1);
        childrenSpriteRenderer.sprite = targetsprite;
        spriteRenderer.color = tempColor;
        while (spriteRenderer.color.a > 0)
        {
            call = false;
            spriteRenderer.color = new Color(spriteRenderer.color.r
                , spriteRenderer.color.g
                , spriteRenderer.color.b
                , spriteRenderer.color.a - changingStep);
            yield return new WaitForSeconds(.1f);
        }
        spriteRenderer.sprite = targetsprite;
        spriteRenderer.color = tempColor;
        call = true;
        StopCoroutine(SmoothChange());
    }
    void Update()
    {
        // End is checked first and returns, so no playing logic runs after the game ends.
        if (PianoController.Instance._gameState == GameState.End)
        {
            if (transform.position.y < GameSetting.FreeFallHeight)
            {
                // After the end, only notes below FreeFallHeight and above GameEnd - 3 keep
                // accelerating; all others stay where they are.
                if (transform.position.y > GameSetting.GameEnd - 3f)
                {
                    velo += veloAfter * Time.deltaTime;
                    transform.position -= new Vector3(0, velo, 0) * .95f * Time.deltaTime;
                }
            }
            return;
        }
        if (PianoController.Instance._gameState == GameState.Playing)
        {
            if (transform.position.y <= GameSetting.GameHeight && transform.position.y >= GameSetting.FreeFallHeight)
            {
                transform.position -= new Vector3(0, velo, 0) * Time.deltaTime;
            }
            else if (transform.position.y > GameSetting.GameEnd && transform.position.y < 4.25f)
            {
                if (ShowGhost)
                {
                    if (!_GhostSprites.enabled)
                    {
                        _GhostSprites.enabled = true;
                        _GhostSprites.perfectComboStreak = perfectComboStreak;
                        _GhostSprites.GhostSpriteStart();
                    }
                }
                else if (ShowTrail)
                {
                    if (!_TrailRenderer.enabled)
                    {
                        _TrailRenderer.enabled = true;
                        SetUpTrailGradient();
                    }
                }
                // Speed grows by veloAfter per second, scaled by Time.deltaTime; the move is
                // damped by 0.95.
                velo += veloAfter * Time.deltaTime;
                transform.position -= new Vector3(0, velo, 0) * .95f * Time.deltaTime;
                CheckTriggerBlockBar(BlockBarMovement.Instance.BlockBarPos);
            }
            else if (transform.position.y <= GameSetting.GameEnd)
            {
                PianoController.Instance._gameState = GameState.End;
            }
        }
    }
    /// <summary>
    /// Tests only below y = -2.7. Because the 1.1 window contains the 0.3 window, every catch calls
    /// OnCounter first. For example, an x offset of 0.2 then reports perfect, 0.8 reports a normal
    /// score, and 1.5 reports nothing, so the note keeps falling.
    /// </summary>
    private void CheckTriggerBlockBar(Vector3 trns)
    {
        if (transform.position.x <= trns.x + 1.1f
            && transform.position.x >= trns.x - 1.1f
            && transform.position.y <= -2.7f)
        {
            PianoController.Instance.OnCounter(perfectComboStreak);
            _TrailRenderer.enabled = false;
        }
        if (transform.position.x <= trns.x + 0.3f
                && transform.position.x >= trns.x - 0.3f
                && transform.position.y <= -2.7f)
        {
            PianoController.Instance.OnPerfectChange(NodeType.Normal, transform.position, nodeOrder, perfectComboStreak);
            NodePooled();
            return;
        }
        if (transform.position.x <= trns.x + 1.1f
            && transform.position.x >= trns.x - 1.1f
            && transform.position.y <= -2.7f)
        {
            PianoController.Instance.OnScoreChange(NodeType.Normal, transform.position, perfectComboStreak);
            NodePooled();
        }
    }
    /// <summary>
    /// Resets speed, sprite, alpha and the trail gradient, and turns off both effects. Deactivating
    /// the object makes it one that ObjectPooler.GetPooledObject can hand out again.
    /// </summary>
    private void NodePooled()
    {
        velo = 0;
        spriteRenderer.sprite = NodeSpritesPerfectCombo[0];
        spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, 1);
        Gradient gradient = new Gradient();
        gradient.SetKeys(
            new GradientColorKey[] { new GradientColorKey(Color.white, 0.0f), new GradientColorKey(Color.white, 0.0f) },
            new GradientAlphaKey[] { new GradientAlphaKey(0.5f, 0.0f), new GradientAlphaKey(0.0f, 0.0f) }
        );
        _TrailRenderer.colorGradient = gradient;
        _TrailRenderer.enabled = false;
        _GhostSprites.enabled = false;
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Streak 1 to 5 maps to sprite index streak - 1; any other value gets index 0, so
    /// NodeSpritesPerfectCombo needs at least five entries.
    /// </summary>
    private void SetupSpriteStreak()
    {
        switch (perfectComboStreak)
        {
            case 1:
                spriteRenderer.sprite = NodeSpritesPerfectCombo[0];
                break;
            case 2:
                spriteRenderer.sprite = NodeSpritesPerfectCombo[1];
                break;
            case 3:
                spriteRenderer.sprite = NodeSpritesPerfectCombo[2];
                break;
            case 4:
                spriteRenderer.sprite = NodeSpritesPerfectCombo[3];
                break;
            case 5:
                spriteRenderer.sprite = NodeSpritesPerfectCombo[4];
                break;
            default:
                spriteRenderer.sprite = NodeSpritesPerfectCombo[0];
                break;
        }
    }
    /// <summary>
    /// Same mapping as SetupSpriteStreak: for example 3 gives index 2, while 0 or 7 give index 0.
    /// </summary>
    private Sprite GetTargetSprite(int val)
    {
        switch (val)
        {
            case 1:
                return NodeSpritesPerfectCombo[0];
            case 2:
                return NodeSpritesPerfectCombo[1];
            case 3:
                return NodeSpritesPerfectCombo[2];
            case 4:
                return NodeSpritesPerfectCombo[3];
            case 5:
                return NodeSpritesPerfectCombo[4];
            default:
                return NodeSpritesPerfectCombo[0];
        }
    }
    /// <summary>
    /// A single color key tints the whole trail by streak. Alpha runs from 0.5 + 0.1 * (streak - 1)
    /// at the head to 0.1 * (streak - 1) at the tail, so streak 4 goes from 0.8 to 0.3. Streak 1
    /// and out-of-range values get a white trail fading to clear.
    /// </summary>
    public void SetUpTrailGradient()
    {
        Gradient gradient = new Gradient();
        switch (perfectComboStreak)
        {
            case 1:
                gradient.SetKeys(
                    new GradientColorKey[] { new GradientColorKey(Color.white, 0.0f) },
                    new GradientAlphaKey[] { new GradientAlphaKey(.5f, 0.0f), new GradientAlphaKey(0.0f, 1.0f) }
                );
                _TrailRenderer.colorGradient = gradient;
                break;
            case 2:
                gradient.SetKeys(
                    new GradientColorKey[] { new GradientColorKey( new Color(0,0.87f,0.368f), 0.0f) },
                    new GradientAlphaKey[] { new GradientAlphaKey(.6f, 0.0f), new GradientAlphaKey(0.1f, 1.0f) }
                );
                _TrailRenderer.colorGradient = gradient;
                break;
            case 3:
                gradient.SetKeys(
                    new GradientColorKey[] { new GradientColorKey(new Color(0.89f,0.231f,1), 0.0f) },
                    new GradientAlphaKey[] { new GradientAlphaKey(.7f, 0.0f), new GradientAlphaKey(0.2f, 1.0f) }
                );
                _TrailRenderer.colorGradient = gradient;
                break;
            case 4:
                gradient.SetKeys(
                    new GradientColorKey[] { new GradientColorKey(new Color(1,0.819f, 0.498f), 0.0f) },
                    new GradientAlphaKey[] { new GradientAlphaKey(.8f, 0.0f), new GradientAlphaKey(0.3f, 1.0f) }
                );
                _TrailRenderer.colorGradient = gradient;
                break;
            case 5:
                gradient.SetKeys(
                    new GradientColorKey[] { new GradientColorKey(new Color(1,0.266f,0.321f), 0.0f) },
                    new GradientAlphaKey[] { new GradientAlphaKey(.9f, 0.0f), new GradientAlphaKey(0.4f, 1.0f) }
                );
                _TrailRenderer.colorGradient = gradient;
                break;
            default:
                gradient.SetKeys(
                    new GradientColorKey[] { new GradientColorKey(Color.white, 0.0f) },
                    new GradientAlphaKey[] { new GradientAlphaKey(.5f, 0.0f), new GradientAlphaKey(0.0f, 1.0f) }
                );
                _TrailRenderer.colorGradient = gradient;
                break;
        }
    }
}
/// <summary>
/// Plain field holder with no behaviour of its own.
/// </summary>
public class NodeDefine
{
    public float timeAppear;
    public int nodeID;
    public float duration;
    public int stringIndex;
    public int noteOrder;
    public string type;
    public bool isSlash;
    public bool isShake;
    public int numberNoteID;
}
