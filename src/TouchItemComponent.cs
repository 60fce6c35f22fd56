/*
 * ECS component with an interactable flag and pointer and drag event streams.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UniRx;
using UniRx.Triggers;
using AlphaECS;
using AlphaECS.Unity;

public class TouchItemComponent : ComponentBehaviour
{
    /// <summary>
    /// Starts true.
    /// </summary>
    public BoolReactiveProperty Interactable = new BoolReactiveProperty(true);
    /// <summary>
    /// Unity does not serialize interface-typed fields, so these streams are null until assigned at
    /// runtime.
    /// </summary>
    public IObservable<PointerEventData> OnPointerDown;
    public IObservable<PointerEventData> OnBeginDrag;
    public IObservable<PointerEventData> OnDrag;
    public IObservable<PointerEventData> OnEndDrag;
    public IObservable<PointerEventData> OnPointerUp;
}
