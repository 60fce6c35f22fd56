/*
 * Data-only ECS component with a ceiling collider, flip power and duration, and a runtime table of
 * transforms keyed by integer.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using DG.Tweening;
using AlphaECS;
using AlphaECS.Unity;

public class FlipItemComponent : ComponentBehaviour
{
    public Collider Ceiling;
    public float Power = 0.15f;
    public float Duration = 0.3f;
    /// <summary>
    /// Unity does not serialize dictionaries, so this table exists only at runtime and starts
    /// empty.
    /// </summary>
    public Dictionary<int, Transform> FlipItemTable = new Dictionary<int, Transform>();
}
