/*
 * ScriptableObject asset holding an array of scene setups.
 */
using UnityEngine;
using SubjectNerd.Utilities;

public class MultiSceneSetup : ScriptableObject
{
    /// <summary>
    /// Reorderable lets the array be reordered in the inspector.
    /// </summary>
    [Reorderable]
    public Utilities.SceneSetup[] Setups;
}
