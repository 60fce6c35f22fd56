using System;
using UnityEngine;
using UniRx;
using AlphaECS;
using AlphaECS.Unity;
using UnityEngine.Serialization;

/// <summary>
/// Stirrer that pushes fluids within the layers it affects.
/// </summary>
public class StirrerComponent : ComponentBehaviour
{
    // The collider used to determine direction velocity.
    public Collider Collider;

    // How strongly the stirring will be.
    [Range(0.0001f, 100f)]
    [FormerlySerializedAs("force")]
    public float Force = 0.1f;

    // The position and rotation of the local stirrer.
    [FormerlySerializedAs("origin")]
    public TransformReactiveProperty Origin = new TransformReactiveProperty();

    // Toggles what layers of fluids that shall be affected.
    [FormerlySerializedAs("layerMask")]
    public LayerMask LayerMask = ~0;
}
