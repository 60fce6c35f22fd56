/*
 * Routes pointer and drag input from draggable, input-anchor and area-effector components onto the
 * system's own GameObject, and from there into the event streams of touch items, whose
 * Interactable flag it keeps current. Nothing is wired until the first entity with a Camera and a
 * CameraComponent arrives; its components are stored, and then OnDependenciesLoaded sets up every
 * group subscription. Each forwarded event is re-executed on this GameObject through PassEvent,
 * where the UniRx triggers that the touch item streams read from pick it up. Subscriptions are
 * tied both to the system's Disposer and to the owning component's Disposer.
 */
using AlphaECS;
using AlphaECS.Unity;
using System;
using System.Runtime.CompilerServices;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;

public class TouchItemSystem : SystemBehaviour
{
    /// <summary>
    /// Assigned from the first camera entity before OnDependenciesLoaded runs, so the handlers
    /// there read them without null checks.
    /// </summary>
    private Camera Camera;
    private CameraComponent CameraComponent;

    private IGroup Cameras;
    private IGroup DragItemEntities;
    private IGroup DraggableEntities;
    private IGroup InputAnchorEntities;
    private IGroup AreaEffectorEntities;

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);

        Cameras = CreateGroup(new Type[] { typeof(Camera), typeof(CameraComponent) });
        DragItemEntities = CreateGroup(new Type[] { typeof(TouchItemComponent), typeof(StageToggle) });
        DraggableEntities = CreateGroup(new Type[] { typeof(DraggableComponent)});
        InputAnchorEntities = CreateGroup(new Type[] { typeof(InputAnchorComponent) });
        AreaEffectorEntities = CreateGroup(new Type[] { typeof(AreaEffectorComponent) });
    }

    public override void OnEnable()
    {
        base.OnEnable();

        // FirstOrDefault takes only the first camera entity added, so OnDependenciesLoaded runs at
        // most once for this subscription and later cameras are ignored.
        Cameras.OnAdd()
        .FirstOrDefault()
        .Subscribe(entity => {
            Camera = entity.GetComponent<Camera>();
            CameraComponent = entity.GetComponent<CameraComponent>();
            OnDependenciesLoaded();
        })
        .AddTo(Disposer);
    }

    private void OnDependenciesLoaded()
    {
        // All three groups forward the same five pointer events unchanged; disposing either the
        // system's Disposer or the component's Disposer ends forwarding for that component.
        DraggableEntities.OnAdd().Subscribe(entity => {
            var draggable = entity.GetComponent<DraggableComponent>();

            draggable.OnPointerDownAsObservable().Subscribe(eventData => { PassEvent(eventData, ExecuteEvents.pointerDownHandler); }).AddTo(Disposer).AddTo(draggable.Disposer);
            draggable.OnBeginDragAsObservable().Subscribe(eventData => { PassEvent(eventData, ExecuteEvents.beginDragHandler); }).AddTo(Disposer).AddTo(draggable.Disposer);
            draggable.OnDragAsObservable().Subscribe(eventData => { PassEvent(eventData, ExecuteEvents.dragHandler); }).AddTo(Disposer).AddTo(draggable.Disposer);
            draggable.OnEndDragAsObservable().Subscribe(eventData => { PassEvent(eventData, ExecuteEvents.endDragHandler); }).AddTo(Disposer).AddTo(draggable.Disposer);
            draggable.OnPointerUpAsObservable().Subscribe(eventData => { PassEvent(eventData, ExecuteEvents.pointerUpHandler); }).AddTo(Disposer).AddTo(draggable.Disposer);
        }).AddTo(Disposer);

        InputAnchorEntities.OnAdd().Subscribe(entity => {
            var inputAnchor = entity.GetComponent<InputAnchorComponent>();

            inputAnchor.OnPointerDownAsObservable().Subscribe(eventData =>{ PassEvent(eventData, ExecuteEvents.pointerDownHandler); }).AddTo(Disposer).AddTo(inputAnchor.Disposer);
            inputAnchor.OnBeginDragAsObservable().Subscribe(eventData =>{ PassEvent(eventData, ExecuteEvents.beginDragHandler); }).AddTo(Disposer).AddTo(inputAnchor.Disposer);
            inputAnchor.OnDragAsObservable().Subscribe(eventData =>{ PassEvent(eventData, ExecuteEvents.dragHandler); }).AddTo(Disposer).AddTo(inputAnchor.Disposer);
            inputAnchor.OnEndDragAsObservable().Subscribe(eventData =>{ PassEvent(eventData, ExecuteEvents.endDragHandler); }).AddTo(Disposer).AddTo(inputAnchor.Disposer);
            inputAnchor.OnPointerUpAsObservable().Subscribe(eventData =>{ PassEvent(eventData, ExecuteEvents.pointerUpHandler); }).AddTo(Disposer).AddTo(inputAnchor.Disposer);
        }).AddTo(Disposer);

        AreaEffectorEntities.OnAdd().Subscribe(entity => {
            var areaEffector = entity.GetComponent<AreaEffectorComponent>();

            areaEffector.OnPointerDownAsObservable().Subscribe(eventData =>{ PassEvent(eventData, ExecuteEvents.pointerDownHandler); }).AddTo(Disposer).AddTo(areaEffector.Disposer);
            areaEffector.OnBeginDragAsObservable().Subscribe(eventData =>{ PassEvent(eventData, ExecuteEvents.beginDragHandler); }).AddTo(Disposer).AddTo(areaEffector.Disposer);
            areaEffector.OnDragAsObservable().Subscribe(eventData =>{ PassEvent(eventData, ExecuteEvents.dragHandler); }).AddTo(Disposer).AddTo(areaEffector.Disposer);
            areaEffector.OnEndDragAsObservable().Subscribe(eventData =>{ PassEvent(eventData, ExecuteEvents.endDragHandler); }).AddTo(Disposer).AddTo(areaEffector.Disposer);
            areaEffector.OnPointerUpAsObservable().Subscribe(eventData =>{ PassEvent(eventData, ExecuteEvents.pointerUpHandler); }).AddTo(Disposer).AddTo(areaEffector.Disposer);
        }).AddTo(Disposer);

        // TakeWhile stops accepting touch items for good the first time one is added while Camera
        // compares equal to null.
        DragItemEntities.OnAdd().TakeWhile(_ => Camera != null).Subscribe(entity => {
            var touchItem = entity.GetComponent<TouchItemComponent>();
            var toggle = entity.GetComponent<StageToggle>();

            // These streams come from this system's GameObject, so every touch item receives
            // events forwarded by PassEvent from any source. TakeWhile ends a stream once
            // touchItem compares equal to null, as a destroyed Unity object does, and Where drops
            // events while the item is inactive.
            touchItem.OnPointerDown = gameObject.OnPointerDownAsObservable().TakeWhile(_ => touchItem != null).Where(_ => touchItem.gameObject.activeInHierarchy);
            touchItem.OnBeginDrag = gameObject.OnBeginDragAsObservable().TakeWhile(_ => touchItem != null).Where(_ => touchItem.gameObject.activeInHierarchy);
            touchItem.OnDrag = gameObject.OnDragAsObservable().TakeWhile(_ => touchItem != null).Where(_ => touchItem.gameObject.activeInHierarchy);
            touchItem.OnEndDrag = gameObject.OnEndDragAsObservable().TakeWhile(_ => touchItem != null).Where(_ => touchItem.gameObject.activeInHierarchy);
            touchItem.OnPointerUp = gameObject.OnPointerUpAsObservable().TakeWhile(_ => touchItem != null).Where(_ => touchItem.gameObject.activeInHierarchy);

            CameraTagComponent cameraTag = null;
            // Each source is mapped to true only as a signal to recompute Interactable; toggle
            // changes and enabling or disabling the item all trigger it.
            var observable = Observable.Select(toggle.isOn.DistinctUntilChanged(), _ => true).Merge(
                touchItem.OnEnableAsObservable().Select(_ => true),
                touchItem.OnDisableAsObservable().Select(_ => true)
            );

            // Only tagged items also react to camera target changes; untagged items keep cameraTag
            // null, which the check below counts as a match.
            if (entity.HasComponent<CameraTagComponent>())
            {
                cameraTag = entity.GetComponent<CameraTagComponent>();
                observable = observable.Merge(CameraComponent.CameraTarget.DistinctUntilChanged().Select(_ => true));
            }
            
            observable.Subscribe(_ => {
                // For example, a tagged item whose tag differs from the camera target's Type stays
                // non-interactable even with the toggle on and the item active.
                touchItem.Interactable.Value = (cameraTag == null || CameraComponent.CameraTarget.Value.Type == cameraTag.Tag)
                && toggle.IsOn && touchItem.gameObject.activeInHierarchy;
            })
            .AddTo(Disposer)
            .AddTo(CameraComponent.Disposer)
            .AddTo(touchItem.Disposer);
        }).AddTo(Disposer);
    }

    /// <summary>
    /// Runs the T handlers on this GameObject, e.g. pointerDownHandler reaches the pointer-down
    /// trigger that feeds every touch item's OnPointerDown.
    /// </summary>
    public void PassEvent<T>(PointerEventData data, ExecuteEvents.EventFunction<T> function) where T : IEventSystemHandler
    {
        ExecuteEvents.Execute(gameObject, data, function);
    }
}
