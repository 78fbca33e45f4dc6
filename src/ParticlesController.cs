/*
 * Emits a short burst of tinted sprites near this transform from a coroutine started by Run or by
 * pressing A. Each sprite follows the one before by 0.02 seconds and is offset up to 0.2 right and
 * up. It gets a random colour from the color array and a scale from 0.4 to 0.8, and is parented
 * here.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ParticlesController : MonoBehaviour
{
    private ParticleSystem particle;
    private int num;
    public GameObject par;
    public Color32[] color;

    public void Run()
    {
        StartCoroutine(StartParticles());
    }

    public void ParticlePerfect()
    {
        
    }

    /// <summary>
    /// Matches StartParticles except that the vertical jitter is capped at 0.15.
    /// </summary>
    IEnumerator StartParticlePerfect()
    {
         num = Random.Range(5, 7);

        for (int i = 0; i < num; i++)
        {
            yield return new WaitForSeconds(0.02f);
            var go = Instantiate(par, new Vector3(transform.position.x + Random.Range(0, 0.2f), transform.position.y + Random.Range(0, 0.15f), transform.position.z), Quaternion.identity);
            // The color array needs at least one entry, since Random.Range(0, 0) returns 0 and
            // indexing an empty array throws.
            go.GetComponent<SpriteRenderer>().color = color[Random.Range(0, color.Length)];
            var rndS = Random.Range(0.4f, 0.8f);
            go.transform.localScale = new Vector3(rndS, rndS, rndS);
            // Setting parent after Instantiate keeps the world position chosen above.
            go.transform.parent = transform;
        }
    }
    public void Start()
    {

    }
    IEnumerator StartParticles()
    {
        // The integer overload excludes the upper bound, so a burst has 5 or 6 sprites.
        num = Random.Range(5, 7);

        for (int i = 0; i < num; i++)
        {
            yield return new WaitForSeconds(0.02f);
            var go = Instantiate(par, new Vector3(transform.position.x + Random.Range(0, 0.2f), transform.position.y + Random.Range(0, 0.2f), transform.position.z), Quaternion.identity);
            go.GetComponent<SpriteRenderer>().color = color[Random.Range(0, color.Length)];
            var rndS = Random.Range(0.4f, 0.8f);
            go.transform.localScale = new Vector3(rndS, rndS, rndS);
            go.transform.parent = transform;
        }
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.A))
        {
            StartCoroutine(StartParticles());
        }
    }
}
