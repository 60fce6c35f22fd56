/*
 * Scroll-style settings for a set of inventory layouts: axis flags (vertical on, horizontal off),
 * movement and pointer types, reactive open and dragging flags, a lead inventory, drag and inertia
 * multipliers, an elasticity of 0.1 and view bounds.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Serialization;

using UnityEngine.UI;
using AlphaECS.Unity;

using UniRx;

public class InventoriesContainerComponent : ComponentBehaviour
{
    public bool Vertical = true;
    public bool Horizontal = false;

    public MovementType MovementType;
    public BoolReactiveProperty IsOpen = new BoolReactiveProperty();
    public BoolReactiveProperty IsDragging = new BoolReactiveProperty();

    public InventoryLayoutComponent LeadInventory;
    public PointerType PointerType;

    public List<InventoryLayoutComponent> Inventories = new List<InventoryLayoutComponent>();

    public float DragMultiplier;

    public float IntertiaMultiplier;
    public float Elasticity = 0.1f;

    /// <summary>
    /// Loads data saved under the old name ContentBounds.
    /// </summary>
    [FormerlySerializedAs("ContentBounds")]
    public Bounds ViewBounds;
}
