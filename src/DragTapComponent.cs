/*
 * Holds drag and tap settings plus UniRx reactive state that subscribers can watch; it declares no
 * methods.
 */
using AlphaECS.Unity;
using ModestTree;
using UniRx;
using UnityEngine;

public class DragTapComponent : ComponentBehaviour
{
    public DragPlane DragPlane;
    public BoxCollider ConstrainArea;
    public bool Drag;
    public bool Tap;
    public Collider Ceiling;
    /// <summary>
    /// -1 sets every bit, so all layers match by default; ConstrainMask's 0 matches none.
    /// </summary>
    public LayerMask LayerMask = -1;
    public LayerMask ConstrainMask = 0;

    public float FlipPower = 0.15f;
    public float FlipDuration = 0.30f;
    
    [Header("State")] 
    public BoolReactiveProperty Dragging = new BoolReactiveProperty();
    public BoolReactiveProperty Tapping = new BoolReactiveProperty();

    public TransformReactiveProperty Target = new TransformReactiveProperty();
}
