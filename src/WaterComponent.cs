/*
 * Data-only ECS component describing water: reactive volume, tilt, flow point and flags, rotation
 * and wave settings, and a container.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UniRx;
using AlphaECS;
using AlphaECS.Unity;

public class WaterComponent : ComponentBehaviour
{
    /// <summary>
    /// These reactive properties are not created here, so they rely on being set before use.
    /// </summary>
    public FloatReactiveProperty Volume;
    public FloatReactiveProperty DipAngle;
    public Vector3ReactiveProperty FlowPoint;
    public BoolReactiveProperty IsFlowing;
    public Transform Container;
    /// <summary>
    /// Default interval 0.1.
    /// </summary>
    public float CalculateInterval = 0.1f;
    public float MaxRotateSpeed = 4f;
    public float RotateDrag = 1f;

    /// <summary>
    /// Values saved under the misspelt old name still load into this field.
    /// </summary>
    [FormerlySerializedAs("ShapChangeAvailable")]
    public bool ShapeChangeAvailable;

    public float LevelHeight;

    public FloatReactiveProperty RotateSpeed;

    public FloatReactiveProperty WaveHeight;
    /// <summary>
    /// Wave defaults: 5 points, radius 0.05, maximum height 0.025, maximum speed 4; WaveSpeed has
    /// no default.
    /// </summary>
    public int WavePointNum = 5;
    public float WaveRadius = 0.05f;
    public float WaveSpeed;
    public float MaxWaveHeight = 0.025f;
    public float MaxWaveSpeed = 4f;

}
