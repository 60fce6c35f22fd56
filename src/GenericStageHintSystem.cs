/*
 * Shows at most one configured hint at a time as the player moves through a recipe, and hides it
 * again when the player clicks, slices, switches stage panels or when other systems take over.
 * Each idle camera step from the progression stream clears the previous hint, picks the first
 * matching entry in Hints and publishes its enabler preference. Hiding is done by publishing the
 * enabler preferences of the two disabler hints. Two per-step subscriptions, the pointer watcher
 * and the slice watcher, are replaced on every idle step. The flags hintsDisabled and busy let the
 * two watchers hand the hint back and forth without publishing twice.
 */
using AlphaECS;
using AlphaECS.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;
using SubjectNerd.Utilities;

public class GenericStageHintSystem : SystemBehaviour
{
    [Inject] private StreamSystem StreamSystem;
    /// <summary>
    /// Hiding any hint means publishing the EnablerPreference of both of these disabler hints.
    /// </summary>
    public HintPreference RequiredHintDisablerPreference, OptionalHintDisablerPreference;
    /// <summary>
    /// Searched in list order and the first match wins, so entries using Any for a field must come
    /// after the more specific ones they would otherwise shadow.
    /// </summary>
    [Reorderable] public List<HintPreference> Hints = new List<HintPreference>();

    private HintPreference hintPreference;
    private System.IDisposable pointerDisposer, sliceDisposer;
    /// <summary>
    /// hintsDisabled is set while the pointer is held down or after DisableHints; busy is set while
    /// a slice is in progress and pauses the pointer watcher.
    /// </summary>
    private bool hintsDisabled, busy;

    private IGroup stagePanels, OpenKitchenHints;

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);

        // Gives hintPreference a blank instance so it is not null before the first progression
        // event.
        hintPreference = (HintPreference)ScriptableObject.CreateInstance(typeof(HintPreference));
        stagePanels = CreateGroup(typeof(StagePanelComponent), typeof(StageToggle));
        OpenKitchenHints = CreateGroup(typeof(OpenKitchenHintComponent), typeof(Animator));
    }

    public override void OnEnable()
    {
        base.OnEnable();

        // Merges the IsHinting streams of every open-kitchen hint entity as it is added, so a
        // change on any of them reaches the handler below.
        IObservable<bool> openKitchenHintsChanging = OpenKitchenHints.OnAdd().SelectMany(e => e.GetComponent<OpenKitchenHintComponent>().IsHinting);

        openKitchenHintsChanging
            .Subscribe(_ =>
            {
                // Rechecks all current entities rather than trusting the emitted value, so hints
                // are disabled whenever at least one open-kitchen hint is active.
                if (OpenKitchenHints.Entities.Select(e => e.GetComponent<OpenKitchenHintComponent>()).Any(hint => hint.IsHinting.Value))
                {
                    DisableHints();
                }
            })
            .AddTo(Disposer);

        StreamSystem.RecipeRestartedAndFaded
            .Where(e => e != null)
            .Subscribe(_ =>
            {
                DisableHints();
            })
            .AddTo(Disposer);

        // Only idle camera steps pick hints; ThrottleFrame(1) keeps just the last of several
        // events arriving together, and DelayFrame(1) lets that frame settle before the hint is
        // chosen.
        StreamSystem.ProgressionStream
            .Where(sne => sne.CameraState == CameraState.Idle)
            .ThrottleFrame(1)
            .DelayFrame(1)
            .Subscribe(sne =>
            {
                // Clear hints from the last step and camera position
                if (pointerDisposer != null)
                {
                    pointerDisposer.Dispose();
                }

                if (sliceDisposer != null)
                {
                    sliceDisposer.Dispose();
                }

                EventSystem.Publish(new EnablerPreferenceChangedEvent(RequiredHintDisablerPreference.Hint.EnablerPreference));
                EventSystem.Publish(new EnablerPreferenceChangedEvent(OptionalHintDisablerPreference.Hint.EnablerPreference));

                // Search our hints for a specific stage, step and camera position to see if
                // it needs help
                hintPreference = Hints.FirstOrDefault(preference =>
                    (preference.Hint.Recipe == sne.RecipeName || preference.Hint.Recipe == RecipeType.Any) &&
                    (preference.Hint.Stage == sne.State.Stage || preference.Hint.Stage == Stage.Any) &&
                    (preference.Hint.Step == sne.State.Step || preference.Hint.Step == Step.Any) &&
                    (preference.Hint.Target == sne.CameraTargetTag || preference.Hint.Target == CameraTargetTag.Any));
                
                if (hintPreference != null && hintPreference.Hint.EnablerPreference != null)
                {
                    // Shows the matched hint; with no match, or no enabler preference, every hint
                    // stays hidden until the next idle step.
                    EventSystem.Publish(new EnablerPreferenceChangedEvent(hintPreference.Hint.EnablerPreference));

                    // Hint needed, watch for input to hide the hint
                    pointerDisposer = Observable.EveryUpdate()
                        .Where(_ => !busy)
                        .Subscribe(_ =>
                        {
                            // If we click anywhere on the screen, make sure our 
                            // hint is out.
                            if (Input.GetMouseButtonDown(0) && !hintsDisabled)
                            {
                                EventSystem.Publish(new EnablerPreferenceChangedEvent(RequiredHintDisablerPreference.Hint.EnablerPreference));
                                EventSystem.Publish(new EnablerPreferenceChangedEvent(OptionalHintDisablerPreference.Hint.EnablerPreference));
                                hintsDisabled = true;
                            }
                            else if (Input.GetMouseButtonUp(0) && hintsDisabled)
                            {
                                // Reshows the same hint on release. For example, pressing and then
                                // releasing the button publishes the disablers first and then this
                                // enabler.
                                EventSystem.Publish(new EnablerPreferenceChangedEvent(hintPreference.Hint.EnablerPreference));
                                hintsDisabled = false;
                            }
                        })
                        .AddTo(Disposer);

                    // Not tied to pointerDisposer: it lives until the next idle progression event.
                    sliceDisposer = EventSystem.OnEvent<SliceProgressEvent>()
                        .Where(_ => hintPreference != null)
                        .Subscribe(e =>
                        {
                            // While we're slicing, make sure our hint stays out until we're 
                            // done slicing.
                            if (e.Progress < 1.0f && !busy)
                            {
                                EventSystem.Publish(new EnablerPreferenceChangedEvent(RequiredHintDisablerPreference.Hint.EnablerPreference));
                                EventSystem.Publish(new EnablerPreferenceChangedEvent(OptionalHintDisablerPreference.Hint.EnablerPreference));
                                busy = true;
                            }
                            else if (e.Progress >= 1.0f && busy)
                            {
                                EventSystem.Publish(new EnablerPreferenceChangedEvent(hintPreference.Hint.EnablerPreference));
                                busy = false;
                            }
                        })
                        .AddTo(Disposer);
                }
                
            })
            .AddTo(Disposer);

        stagePanels.OnAdd().Subscribe(stc =>
        {
            var panel = stc.GetComponent<StagePanelComponent>();
            var toggle = stc.GetComponent<StageToggle>();

            toggle.isOn
                .DistinctUntilChanged()
                .Where(io => io)
                .DelayFrame(1)
                .Subscribe(io => 
                {
                    if (pointerDisposer != null)
                    {
                        pointerDisposer.Dispose();
                    }

                    EventSystem.Publish(new EnablerPreferenceChangedEvent(RequiredHintDisablerPreference.Hint.EnablerPreference));
                })
                .AddTo(panel.Disposer)
                .AddTo(Disposer);
        }).AddTo(Disposer);
    }

    /// <summary>
    /// Stops the pointer watcher and hides both hints. Nothing here resets hintsDisabled, so the
    /// next pointer watcher treats the hint as hidden until its first mouse-up, which shows it
    /// again.
    /// </summary>
    private void DisableHints()
    {
        if (pointerDisposer != null)
        {
            pointerDisposer.Dispose();
        }

        EventSystem.Publish(new EnablerPreferenceChangedEvent(RequiredHintDisablerPreference.Hint.EnablerPreference));
        EventSystem.Publish(new EnablerPreferenceChangedEvent(OptionalHintDisablerPreference.Hint.EnablerPreference));

        hintsDisabled = true;
    }
}
