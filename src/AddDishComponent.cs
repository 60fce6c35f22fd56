/*
 * Holds what adding a dish needs: observable target and container transforms, an input anchor and
 * a position offset.
 */
using AlphaECS.Unity;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UniRx;

public class AddDishComponent : ComponentBehaviour
{
    public TransformReactiveProperty Target = new TransformReactiveProperty();
    public TransformReactiveProperty Container = new TransformReactiveProperty();
    public InputAnchorComponent InputAnchor;
    public Vector3 Offset;
}
