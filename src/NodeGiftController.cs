/*
 * Moves a gift note down at 1 unit per second between FreeFallHeight and GameHeight + 1, then
 * speeds it up in the lower zone while testing the block bar. A catch below y = -2.4 counts as
 * perfect within 0.4 of the bar's x and as a score within 1.15. Either catch, or reaching GameEnd,
 * destroys the object without ending the game.
 */
using UnityEngine;
public class NodeGiftController : MonoBehaviour
{
    Vector3 v3Pos;
    float velo = 1f;
    float time = .7f;
    float veloAfter;
    float stretch;
    void Start()
    {
        v3Pos = transform.position;
        stretch = GameSetting.GameHeight - GameSetting.HeightTool - 4.25f;
        // For example, stretch 3 gives veloAfter = 3 / 0.7 ≈ 4.29, added to velo once per frame,
        // not scaled by Time.deltaTime.
        veloAfter = stretch / time;
    }

    void Update()
    {
        if (PianoController.Instance._gameState == GameState.End)
        {
            if (transform.position.y < GameSetting.FreeFallHeight)
            {
                velo += veloAfter;
                transform.position -= new Vector3(0, velo, 0) * .95f * Time.deltaTime;
            }
            return;
        }
        if (PianoController.Instance._gameState == GameState.Playing)
        {
            if (transform.position.y <= GameSetting.GameHeight + 1 && transform.position.y >= GameSetting.FreeFallHeight)
            {
                transform.position -= new Vector3(0, velo, 0) * Time.deltaTime;
            }
            else if (transform.position.y > GameSetting.GameEnd && transform.position.y < 4.25f)
            {
                velo += veloAfter;
                // The lower-zone move is scaled by 0.2 * 0.95 = 0.19 of velo.
                transform.position -= new Vector3(0, velo, 0) * .20f * .95f * Time.deltaTime;
                CheckTriggerBlockBar(BlockBarMovement.Instance.BlockBarPos);
            }
            else if (transform.position.y <= GameSetting.GameEnd)
            {
                Destroy(this.gameObject);
            }
        }
    }
    void CheckTriggerBlockBar(Vector3 trns)
    {
        // The perfect window is tested first and returns, so a catch never reports both results.
        if (transform.position.x <= trns.x + .4f
            && transform.position.x >= trns.x - .4f
            && transform.position.y <= -2.4f)
        {
            PianoController.Instance.OnPerfectChange(NodeType.Gift, transform.position, 1, 0);
            velo = 0;
            Destroy(this.gameObject);
            return;
        }
        if (transform.position.x <= trns.x + 1.15f
            && transform.position.x >= trns.x - 1.15f
            && transform.position.y <= -2.4f)
        {
            PianoController.Instance.OnScoreChange(NodeType.Gift, transform.position, 0);
            velo = 0;
            Destroy(this.gameObject);
            return;
        }
    }
}
