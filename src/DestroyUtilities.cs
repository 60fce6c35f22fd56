using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Coroutines that destroy objects after a delay.
/// </summary>
public static class DestroyUtilities
{
    public static IEnumerator Destroy(List<GameObject> objects, float delay = 0f)
    {
        if (delay > 0f) yield return new WaitForSeconds(delay);

        foreach (var go in objects)
        {
            if (go != null) Object.Destroy(go);
        }
    }

    public static IEnumerator Destroy(List<List<GameObject>> lists, float delay)
    {
        if (delay > 0f) yield return new WaitForSeconds(delay);

        foreach (var objects in lists)
        {
            yield return Destroy(objects);
        }
    }
}
