/*
 * Holds one dish part's affordance, remaining percentage, parent dish, visible and consumable
 * bounds, ready flag, observable pieces, mix color and constraint layer mask.
 */
using AlphaECS.Unity;
using SubjectNerd.Utilities;
using UniRx;
using UnityEngine;
using UnityEngine.Serialization;

// Attributes of dish part: elements users can grab and eat
public class DishPartComponent : ComponentBehaviour
{
    public FoodAffordance Affordance;

    public FloatReactiveProperty PercentageRemaining;
    public DishComponent ParentDish;
    [FormerlySerializedAs("Bounds")]
    public Bounds VisibleBounds;
    public Bounds ConsumableBounds;

    // Readiness
    public BoolReactiveProperty IsReady = new BoolReactiveProperty();
    public float SmoothTime = 1f;

    // Pieces
    public ReactiveCollection<Transform> Pieces = new ReactiveCollection<Transform>();

    // Mix
    public Color Color = Color.gray;
    [FormerlySerializedAs("ConstrainMask")]
    public LayerMask ConstraintMask = 0;
}
