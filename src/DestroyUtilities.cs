using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Coroutines that destroy objects after a delay, or a list at a time.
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

    /// <summary>
    /// Destroys every object still alive, waiting delay seconds (or a frame) after each list.
    /// </summary>
    public static IEnumerator Destroy(List<List<GameObject>> gameObjects, float delay)
    {
        foreach (var list in gameObjects)
        {
            foreach (var go in list)
            {
                if (go != null)
                    Object.Destroy(go);
            }
            if (delay > 0)
                yield return new WaitForSeconds(delay);
            else
                yield return null;
        }
    }
}
