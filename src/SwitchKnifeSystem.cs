/*
 * Keeps the chosen knife, the visible cutting boards and the slice touch item in step. Each knife
 * and camera pairing seeds the knife type from the player's last choice. On each type change, only
 * the boards of that type are turned on, and the slice touch item is interactable only when no
 * knife is set. A KnifeChangedEvent is also published. Clicking a board or ending a drag on it
 * selects its type. Leaving the idle slice view resets the knife and the minimum cut volume.
 */
using AlphaECS;
using AlphaECS.Unity;
using UnityEngine;
using Zenject;
using UnityEngine.EventSystems;
using System;
using UniRx;
using UniRx.Triggers;
using System.Linq;

public class SwitchKnifeSystem : SystemBehaviour
{
    IGroup CuttingBoardEntities;
    IGroup TouchItemEntities;
    IGroup KnifeEntities;

    /// <summary>
    /// Last knife chosen on a cutting board; it outlives knife entities and seeds each new one's
    /// type.
    /// </summary>
    public KnifeType PlayerSelectedKnife = KnifeType.None;
    /// <summary>
    /// Lets the knife toggle open on the first qualifying drag end even when a knife is set; reset
    /// whenever the camera leaves the idle slice view.
    /// </summary>
    public bool FirstTime = true; 

    [Inject]
    public CameraEntities CameraEntities { get; set; }
    [Inject]
    public StageNavigationEntities StageNavigationEntities { get; set; }

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);

        CuttingBoardEntities = CreateGroup(new Type[] { typeof(CuttingBoardComponent), typeof(DragComponent), typeof(StageToggle) });
        KnifeEntities = CreateGroup(new Type[] { typeof(KnifeComponent), typeof(StageToggle) });
        TouchItemEntities = CreateGroup(new Type[] { typeof(CameraTagComponent), typeof(TouchItemComponent), typeof(StageToggle) });
    }

    public override void OnEnable()
    {
        base.OnEnable();

        // CombineLatest calls the selector again whenever either side emits after both have, so a
        // later camera reruns the whole set-up with the last knife.
        KnifeEntities.OnAdd().CombineLatest(CameraEntities.OnAdd(),(knifeEntity, cameraEntity) =>
        {
            CameraComponent cameraComponent = cameraEntity.GetComponent<CameraComponent>();
            KnifeComponent knifeComponent = knifeEntity.GetComponent<KnifeComponent>();
            StageToggle stageToggle = knifeEntity.GetComponent<StageToggle>();

            // Collects the drag-end subscriptions made while idle on the slice target, so leaving
            // that view removes them together.
            CompositeDisposable cuttingBoardDisposer = new CompositeDisposable();

            knifeComponent.Type.Value = PlayerSelectedKnife;

            knifeComponent.Type.DistinctUntilChanged().Subscribe(type =>
            {
                // Board matching and the event use the mapped value, while the knife's own Type
                // keeps BreadKnife.
                type = type == KnifeType.BreadKnife ? KnifeType.BreadKnife_Alt : type;

                CuttingBoardEntities.Entities.ForEachRun(e =>
                {
                    if (e.GetComponent<CuttingBoardComponent>().Type == type)
                    {
                        e.GetComponent<StageToggle>().IsOn = true;
                    }
                    else
                    {
                        e.GetComponent<StageToggle>().IsOn = false;
                    }
                });

                // Only the first touch item tagged Slice is considered; if none exists, the touch
                // item is left alone.
                IEntity touchItem = TouchItemEntities.Entities.Where(e => e.GetComponent<CameraTagComponent>().Tag == CameraTargetTag.Slice).FirstOrDefault();
                if (touchItem != null)
                {
                    if (type == KnifeType.None)
                    {
                        touchItem.GetComponent<TouchItemComponent>().Interactable.Value = true;
                    }
                    else
                    {
                        touchItem.GetComponent<TouchItemComponent>().Interactable.Value = false;
                    }
                }

                EventSystem.Publish(new KnifeChangedEvent(type));

            }).AddTo(Disposer).AddTo(knifeComponent.Disposer);

            CuttingBoardEntities.OnAdd().Subscribe(entity =>
            {
                CuttingBoardComponent cuttingBoardComponent = entity.GetComponent<CuttingBoardComponent>();
                DragComponent dragComponent = entity.GetComponent<DragComponent>();

                // A selection counts on a click that was not a drag, or when a drag ends; the
                // flag's current value, given at once on subscribing, is skipped.
                cuttingBoardComponent.OnPointerClickAsObservable().Where(e => !e.dragging)
                .Select(_ => true)
                .Merge(dragComponent.Dragging.DistinctUntilChanged().Skip(1).Where(b => !b).Select(_ => true))
                .Subscribe(_ =>
                {
                    // Stored in the field too, so a knife entity added later starts with this
                    // type.
                    PlayerSelectedKnife = cuttingBoardComponent.Type;
                    knifeComponent.Type.Value = PlayerSelectedKnife;

                }).AddTo(Disposer).AddTo(knifeComponent.Disposer).AddTo(cuttingBoardComponent.Disposer);

            }).AddTo(Disposer).AddTo(knifeComponent.Disposer);

            cameraComponent.State.DistinctUntilChanged().Subscribe(s =>
            {
                if (s == CameraState.Idle && cameraComponent.CameraTarget.Value.Type == CameraTargetTag.Slice)
                {
                    // Each entry into the idle slice view adds one subscription, and all of them
                    // are dropped on leaving through cuttingBoardDisposer.
                    EventSystem.OnEvent<DragOutsideEnd>().Where(e=> e.Inventory.GetComponent<InventoryComponent>().ItemPrefab.Value == null).Subscribe(_=>
                    {
                        if (FirstTime || knifeComponent.Type.Value == KnifeType.None)
                        {
                            stageToggle.IsOn = true;
                            FirstTime = false;
                        }

                    }).AddTo(Disposer).AddTo(cameraComponent.Disposer).AddTo(cuttingBoardDisposer);
                }
                else
                {
                    SliceUtilities.GlobalMinCutVolume = SliceUtilities.DefaultGlobalMinCutVolume;

                    // Setting None reruns the type handler, turning on only boards typed None and
                    // making the slice touch item interactable.
                    knifeComponent.Type.Value = KnifeType.None;
                    cuttingBoardDisposer.Clear();

                    FirstTime = true;
                }
            }).AddTo(Disposer).AddTo(cameraComponent.Disposer);

            // The selector's result is unused; it runs for its side effects, and the empty
            // Subscribe starts the chain.
            return true;

        }).Subscribe().AddTo(Disposer);

    }
}
