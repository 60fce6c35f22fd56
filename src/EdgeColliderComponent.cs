/*
 * Describes a collider along an edge between a bottom point and a top point. Its subdivisions,
 * depth and overlap are reactive properties, so changes can be observed, and it has a group field.
 */
using AlphaECS.Unity;
using UniRx;
using UnityEngine;
using UnityEngine.Serialization;

public class EdgeColliderComponent : ComponentBehaviour
{
    /// <summary>
    /// Each FormerlySerializedAs keeps data saved under the old lowercase names when the fields are
    /// renamed.
    /// </summary>
    [FormerlySerializedAs("group")]
    public EdgeColliderGroup Group;

    public PhysicMaterial PhysicMaterial;

    [FormerlySerializedAs("subdiv")]
    public IntReactiveProperty Subdivisions = new IntReactiveProperty(24);

    /// <summary>
    /// Data saved under the old name width loads into Depth.
    /// </summary>
    [FormerlySerializedAs("width")]
    public FloatReactiveProperty Depth = new FloatReactiveProperty(0.005f);

    [FormerlySerializedAs("overlap")]
    public FloatReactiveProperty Overlap = new FloatReactiveProperty(0);

    [FormerlySerializedAs("point0")]
    public Vector3ReactiveProperty BottomPoint = new Vector3ReactiveProperty();

    [FormerlySerializedAs("point1")]
    public Vector3ReactiveProperty TopPoint = new Vector3ReactiveProperty();
}
