/*
 * Spawns one copy of par under particles about once per second, resetting the timer after each
 * spawn.
 */
using UnityEngine;

public class ParticleMainmenu : MonoBehaviour
{
    public Transform particles;
    public GameObject par;
    private float timer;
    void Update()
    {
        timer += Time.deltaTime;

        if (timer > 1)
        {
            GameObject go = Instantiate(par, particles);
            timer = 0;
        }
    }
}
