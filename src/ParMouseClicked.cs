/*
 * Drifts the object at a constant velocity chosen once at start, between -0.5 and 0.8 on x and
 * -0.6 and 0.7 on y per second.
 */
using UnityEngine;

public class ParMouseClicked : MonoBehaviour
{
    private float rndX, rndY;
    void Start()
    {
        rndX = Random.Range(-0.5f, 0.8f);
        rndY = Random.Range(-0.6f, 0.7f);
    }

    void Update()
    {
        transform.position += new Vector3(rndX * Time.deltaTime, rndY * Time.deltaTime);
    }
}
