/*
 * Declares a serializable reactive property for UIMoveCorner and a component configuring a UI
 * move: the corner, defaulting to UpperRight, a start axis, a range, a duration and a
 * dismiss-on-click flag.
 */
using AlphaECS.Unity;
using UnityEngine;
using System;

using UnityEngine.UI;
using UnityEngine.EventSystems;

using UniRx;
using UniRx.Triggers;


[Serializable]
public class UIMoveCornerReactiveProperty : ReactiveProperty<UIMoveCorner>
{
    public UIMoveCornerReactiveProperty()
    {

    }

    public UIMoveCornerReactiveProperty(UIMoveCorner initialValue) : base(initialValue)
    {

    }
}

public class UIMoveComponent : ComponentBehaviour
{
    public UIMoveCornerReactiveProperty Corner = new UIMoveCornerReactiveProperty(UIMoveCorner.UpperRight);
    public UIMoveAxis StartAxis;

    /// <summary>
    /// The inspector bounds the range to -300 to 300; defaults run from -236.25 to 89.
    /// </summary>
    [MinMaxRange(-300f, 300f)]
    public RangedFloat Range = new RangedFloat(-236.25f, 89f);

    /// <summary>
    /// Slider limited to 0 to 3, default 1.
    /// </summary>
    [Range(0f, 3f)]
    public float Duration = 1f;

    public bool DismissOnClick;
}
