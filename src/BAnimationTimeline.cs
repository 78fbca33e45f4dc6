using UnityEngine;

/// <summary>
/// How long a background animation shows, in seconds; 1000 keeps it.
/// </summary>
public class BAnimationTimeline : MonoBehaviour
{
    public float time = 1000f;
}
