using UnityEngine;
using UniRx;
using AlphaECS;
using AlphaECS.Unity;

/// <summary>
/// Data-only ECS component for a processor: an absorber, reference transforms, a radius, and
/// reactive speed and amount values with caps.
/// </summary>
public class FoodProcessorComponent : ComponentBehaviour
{
    public AbsorberComponent Absorber;
    public Transform ItemTarget;
    public Transform ClipPlane;
    public Transform Center;
    public float Radius;
    /// <summary>
    /// Starts at 0; MaxProcessingSpeed below gives its default upper value of 0.2.
    /// </summary>
    public FloatReactiveProperty CurrentProcessingSpeed = new FloatReactiveProperty();
    public float MaxProcessingSpeed = 0.2f;
    public FloatReactiveProperty ProcessedAmount = new FloatReactiveProperty();
    /// <summary>
    /// Starts at 0; MaxAmount defaults to 3.
    /// </summary>
    public FloatReactiveProperty CurrentAmount = new FloatReactiveProperty();
    public float MaxAmount = 3f;
}
