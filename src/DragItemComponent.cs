/*
 * Drag settings and state: a plane and box bounding the drag, layer filters, a reactive dragging
 * flag and drag entries keyed by integer.
 */
using UnityEngine;
using System.Collections.Generic;
using AlphaECS.Unity;
using UniRx;

public class DragItemComponent : ComponentBehaviour 
{
    public DragPlane DragPlane;
    public BoxCollider ConstrainArea;
    /// <summary>
    /// ~0 sets all bits, so every layer is included by default, while ConstrainMask starts with
    /// none.
    /// </summary>
    public LayerMask LayerMask = (LayerMask)~0;
    public LayerMask ConstrainMask = (LayerMask)0;

    public BoolReactiveProperty Dragging = new BoolReactiveProperty();
    public Dictionary<int, DragItemData> DragItemTable = new Dictionary<int, DragItemData>();
}
