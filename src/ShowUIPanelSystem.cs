/*
 * Shows and hides stage toggle panels according to the camera's state and target. One frame after
 * a panel entity is added, it waits for the first camera entity and builds a lookup from each
 * panel operation's target name plus state. On each camera state change, a matching operation sets
 * the toggle's isOn. A toggle change then drives the animator's IsOn bool or, without a usable
 * animator, the CanvasGroup's active state, alpha, interactivity and raycast blocking. An optional
 * stage tag restricts the camera-driven changes to the steps and stages it lists.
 */
using AlphaECS.Unity;
using AlphaECS;
using System.Collections.Generic;
using UniRx;
using Zenject;
using System;
using System.Linq;
using UnityEngine;

public class ShowUIPanelSystem : SystemBehaviour
{
    [Inject]
    public CameraEntities CameraEntities { get; set; }
    [Inject]
    public StageNavigationEntities StageNavigationEntities { get; set; }

    IGroup StageTogglePanels;

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);

        StageTogglePanels = CreateGroup(new HashSet<Type> { typeof(InteractivePanel), typeof(StageToggle) });
    }

    public override void OnEnable()
    {
        base.OnEnable();

        // DelayFrame(1) postpones the set-up by one frame after the entity joins the group.
        StageTogglePanels.OnAdd().DelayFrame(1).Subscribe(entity =>
        {
            // Per-entity lookup from target name joined with a camera state to the operation,
            // filled once the camera arrives.
            Dictionary<string, InteractiveOperation> operations = new Dictionary<string, InteractiveOperation>();

            InteractivePanel interactive = entity.GetComponent<InteractivePanel>();
            StageToggle stageToggle = entity.GetComponent<StageToggle>();
            CanvasGroup canvasGroup = entity.GetComponent<CanvasGroup>();
            // Captured by the camera-state filter below; it stays true when the entity has no
            // stage tag, so the panel then reacts at every stage.
            bool interact = true;

            if (entity.HasComponent<StageTagComponent>())
            {
                StageTagComponent stageTag = entity.GetComponent<StageTagComponent>();
                StageNavigationEntities.CurrentStepStage.DistinctUntilChanged().Subscribe(c =>
                {
                    // Camera changes are followed only while the current step and stage both
                    // appear in the tag's lists.
                    interact = stageTag.State.Step.Contains(c.Step) && stageTag.State.Stage.Contains(c.Stage);
                }).AddTo(Disposer).AddTo(stageTag.Disposer);
            }

            Animator animator = entity.GetComponent<Animator>();
            // An animator without the IsOn parameter is dropped, so the CanvasGroup path is used
            // instead.
            if (animator != null)
            {
                if (!animator.HasParameter(AnimatorParameters.IsOn))
                {
                    animator = null;
                }
            }

            // Holds pending show and hide callbacks; clearing it on each show cancels a hide timer
            // still running, so a panel just turned back on is not deactivated by it.
            CompositeDisposable delayDisposer = new CompositeDisposable();

            // Only the first camera entity reported is used, since First completes the stream
            // after it.
            CameraEntities
                .OnAdd()
                .First()
                .Subscribe(nestedCameraEntity =>
                {
                    CameraComponent camera = nestedCameraEntity.GetComponent<CameraComponent>();

                    for (int i = 0; i < interactive.operations.Count; i++)
                    {
                        // The key is the target's string form followed by the state's; when two
                        // operations share a key, the first in the list is kept.
                        string key = CameraTargetUtilities.AsString(interactive.operations[i].Name) + interactive.operations[i].state;
                        if (!operations.ContainsKey(key))
                        {
                            operations.Add(key,interactive.operations[i]);
                        }
                    }

                    camera.State
                    .DistinctUntilChanged()
                    .Where(_ => interact)
                    .Subscribe(state =>
                    {
                        string key = string.Empty;

                        if (camera.CameraTarget.Value != null)
                        {
                            key = CameraTargetUtilities.AsString(camera.CameraTarget.Value.Type) + state;
                        }

                        if (operations.ContainsKey(key))
                        {
                            InteractiveOperation operation = operations[key];
                            if (operation.state == state)
                            {
                                stageToggle.isOn.Value = operation.isOn;
                            }
                        }

                    }).AddTo(Disposer).AddTo(interactive.Disposer).AddTo(camera.Disposer);

                    // Changes are ignored while the entity has no CanvasGroup.
                    stageToggle.isOn.DistinctUntilChanged()
                    .Where(_ => entity.HasComponent<CanvasGroup>())
                    .Subscribe(isOn =>
                    {
                        if (isOn)
                        {
                            delayDisposer.Clear();

                            if (animator != null)
                            {
                                animator.SetBool(AnimatorParameters.IsOn, true);
                            }
                            else
                            {
                                // The object is activated first; alpha, interactable and raycasts
                                // are restored on the next frame, and only if the object is still
                                // active then.
                                canvasGroup.gameObject.SetActive(true);

                                Observable.NextFrame().TakeWhile(_ => canvasGroup.gameObject.activeSelf).Subscribe(_ =>
                                {
                                    canvasGroup.alpha = 1;
                                    canvasGroup.interactable = true;
                                    canvasGroup.blocksRaycasts = true;

                                }).AddTo(Disposer).AddTo(interactive.Disposer).AddTo(camera.Disposer).AddTo(delayDisposer);
                            }

                        }
                        else
                        {
                            if (animator != null)
                            {
                                animator.SetBool(AnimatorParameters.IsOn, false);
                            }
                            else
                            {
                                // Input is cut at once, while alpha and deactivation wait one
                                // second when an AnimatorToggleComponent is present and otherwise
                                // follow with zero delay.
                                canvasGroup.interactable = false;
                                canvasGroup.blocksRaycasts = false;

                                Observable.Timer(TimeSpan.FromSeconds(entity.HasComponent<AnimatorToggleComponent>() ? 1 : 0)).Subscribe(_ =>
                                {
                                    canvasGroup.alpha = 0;
                                    canvasGroup.gameObject.SetActive(false);
                                }).AddTo(Disposer).AddTo(interactive.Disposer).AddTo(camera.Disposer).AddTo(delayDisposer);
                            }
                        }


                    }).AddTo(Disposer).AddTo(interactive.Disposer).AddTo(camera.Disposer);
                }).AddTo(Disposer).AddTo(interactive.Disposer);
            

        }).AddTo(Disposer);
    }
}
