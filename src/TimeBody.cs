using UnityEngine;

/// <summary>
/// Remembers where the note started, so a revive can move it back there.
/// </summary>
public class TimeBody : MonoBehaviour
{
    public Vector3 tempV;

    public void TimeBodyStart()
    {
        tempV = transform.position;
    }
}
