/*
 * While the controller reports the Game scene, spawns a square under parent each time a random
 * delay runs out. The first delay is 4 seconds and later ones are 3 to 6 seconds. CreateStart
 * spawns a star on demand.
 */
using UnityEngine;

public class ParGamePlay : Singleton<ParGamePlay>
{
    public Transform parent;
    public GameObject square;
    public GameObject star;
    private float timer = 0;
    private float limit = 4;
    void Update()
    {
        if (!Singleton<GameController>.Instance.sceneUI.Equals(SceneUI.Game))
        {
            return;
        }
        timer += Time.deltaTime;

        if (timer > limit)
        {
            GameObject go = Instantiate(square, parent);
            limit = Random.Range(3, 6f);
            timer = 0;
        }
    }
    public void CreateStart()
    {
        GameObject go = Instantiate(star, parent);
    }
}
