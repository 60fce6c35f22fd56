/*
 * Settings and runtime state for dragging an object: pointer event streams, reactive flags for
 * activation, readiness and dragging, the dragged target and the hit object, layer masks, distance
 * and timing limits, angle range, offsets, and flags for what happens on release. Inspector-hidden
 * fields hold per-drag values such as start positions, renderers, colliders and start time. The
 * class declares no logic of its own.
 */
using AlphaECS.Unity;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using System;

using UniRx;

public class DragComponent : ComponentBehaviour
{
    /// <summary>
    /// These streams have no initializer, so they stay null until assigned.
    /// </summary>
    public IObservable<PointerEventData> OnPointerDown;
    public IObservable<PointerEventData> OnBeginDrag;
    public IObservable<PointerEventData> OnDrag;
    public IObservable<PointerEventData> OnEndDrag;
    public IObservable<PointerEventData> OnPointerUp;
    public IObservable<Unit> OnDisable;

    /// <summary>
    /// Starts true, while IsReady and Dragging start false.
    /// </summary>
    public BoolReactiveProperty Activate = new BoolReactiveProperty(true);
    public BoolReactiveProperty IsReady = new BoolReactiveProperty();
    public BoolReactiveProperty Dragging = new BoolReactiveProperty();
    public GameObjectReactiveProperty Target = new GameObjectReactiveProperty();
    public GameObjectReactiveProperty HitObject = new GameObjectReactiveProperty();
    /// <summary>
    /// -1 sets every bit, so this mask includes all layers; releaseMask 0 includes none.
    /// </summary>
    public LayerMask draggerMask = -1;
    public LayerMask releaseMask = 0;
    public float MaxDistance = 10f;
    public float Duration = 0.2f;
    public DragGroup Group;
    /// <summary>
    /// The inspector limits the range to 0 to 90; the default span is 0 to 60.
    /// </summary>
    [MinMaxRange(0f, 90f)]
    public RangedFloat Angle = new RangedFloat(0f, 60f);
    public Vector2 DragScreenOffset = Vector2.zero;
    public Vector3 DragOffset = Vector3.zero;
    public Vector3 ReleaseOffset = Vector3.zero;
    public bool DestroyTargetAfterReleaseFalse = true;
    /// <summary>
    /// Loads data saved under the old name BackToOriginAfterDrag.
    /// </summary>
    [FormerlySerializedAs("BackToOriginAfterDrag")]
    public bool BackToOriginAfterReleaseTrue = true;
    /// <summary>
    /// Loads data saved under the old name RenderHitObjectWhileDragging.
    /// </summary>
    [FormerlySerializedAs("RenderHitObjectWhileDragging")]
    public bool RenderTouchObjectWhileDragging = true;
    public bool PunchScaleWhenGoBack = true;
    public bool UseTap = true;

    [HideInInspector]
    public Vector3 StartDragPosition = Vector2.zero;

    [HideInInspector]
    public Vector3 StartPosition = Vector3.zero;

    [HideInInspector]
    public Vector3 Position = Vector3.zero;

    [HideInInspector]
    public List<Renderer> Renderers = new List<Renderer>();

    [HideInInspector]
    public List<Collider> Colliders = new List<Collider>();

    [HideInInspector]
    public float MaxDragDistance;

    [HideInInspector]
    public float StartDragTime;

    public bool VerticleCheckRelease;
    public bool InactiveTargetAfterReleaseFalse;
    public bool DestroyTargetAfterReleaseTrue;
    public bool Release;

    [HideInInspector]
    public GameObject TouchObject;
}
