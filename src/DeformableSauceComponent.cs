/*
 * Defines the data for a deformable sauce, plus a serializable reactive wrapper for SauceState.
 * The meshes are hidden in the inspector. State, progress, colors and hit position are reactive
 * properties, so other code can observe their changes.
 */
using System;
using AlphaECS.Unity;
using UniRx;
using UnityEngine;

/// <summary>
/// A non-generic subclass lets Unity serialize the generic ReactiveProperty, and the parameterless
/// constructor allows default creation.
/// </summary>
[Serializable]
public class SauceStateReactiveProperty : ReactiveProperty<SauceState>
{
    public SauceStateReactiveProperty() { }
    public SauceStateReactiveProperty(SauceState initialValue) : base(initialValue) { }
}

public class DeformableSauceComponent : ComponentBehaviour
{
    [HideInInspector]
    public SimpleMesh CurrentMesh;

    [HideInInspector]
    public SimpleMesh OriginMesh;

    [HideInInspector]
    public SimpleMesh PreviewMesh;

    public float PreviewPercentage { get; set; }
    public bool Interactive = true;
    public SauceStateReactiveProperty State = new SauceStateReactiveProperty();
    /// <summary>
    /// Both percentages are limited to 0 to 1 in the inspector by their attributes.
    /// </summary>
    [RangeReactiveProperty(0, 1)] public FloatReactiveProperty CurrentPercentage = new FloatReactiveProperty();
    [Range(0, 1)] public float CompletePercentage = 1;
    public float Duration = 5.0f;
    public float BumpRange = 0.05f;
    public float BumpHeight = 0.02f;
    public float SpreadSpeed = 0.04f;
    public ColorReactiveProperty Color = new ColorReactiveProperty();
    public ColorReactiveProperty MushColor = new ColorReactiveProperty();

    public Vector3ReactiveProperty HitPosition = new Vector3ReactiveProperty();

    [Space]
    public bool Clip = true;
    public float Radius = 0.25f;
    public Vector3 Offset = new Vector3(0.0f, 0.05f, 0.0f);
}
