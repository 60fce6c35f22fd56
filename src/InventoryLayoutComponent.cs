/*
 * Grid settings for one inventory: movement type, the inventory shown, a reactive constraint,
 * column and row counts, spacing and offset, an original position, a flag that turns layout
 * control off, and content bounds.
 */
using UnityEngine;

using UnityEngine.UI;
using AlphaECS.Unity;

using UniRx;

public class InventoryLayoutComponent : ComponentBehaviour
{
    public MovementType MovementType;

    public GlobalInventoryReactiveProperty Inventory;

    /// <summary>
    /// Runtime values from here to ColumnRow are hidden from the inspector.
    /// </summary>
    [HideInInspector]
    public ConstraintReactiveProperty Constraint = new ConstraintReactiveProperty();

    [HideInInspector]
    public IntReactiveProperty Columns = new IntReactiveProperty();

    [HideInInspector]
    public IntReactiveProperty Rows = new IntReactiveProperty();

    [HideInInspector]
    public Vector3 OriginalPosition;

    [HideInInspector]
    public Vector3ReactiveProperty ColumnRow = new Vector3ReactiveProperty();
    public Vector3ReactiveProperty Spacing = new Vector3ReactiveProperty();
    public Vector3ReactiveProperty Offset = new Vector3ReactiveProperty();

    public bool DisableLayoutControl;
    public Bounds ContentBounds;
}
