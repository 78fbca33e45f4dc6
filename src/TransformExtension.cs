using System.Collections;
using UnityEngine;

public static class TransformExtension
{
    /// <summary>
    /// Moves the transform to target over the given seconds of scaled time.
    /// </summary>
    public static IEnumerator Move(this Transform transform, Vector3 target, float seconds)
    {
        Vector3 start = transform.position;
        float elapsed = 0f;
        while (elapsed < seconds)
        {
            elapsed += Time.deltaTime;
            transform.position = Vector3.Lerp(start, target, elapsed / seconds);
            yield return null;
        }
        transform.position = target;
    }
}
