/*
 * Drives animator states on enablable entities from clicks on enabler entities. When an enabler is
 * added, each non-drag click on it publishes an EnablerPreferenceChangedEvent that carries the
 * enabler's preference. When an enablable is added, it subscribes to that event and matches the
 * event's commands against its own preference types. For the first match, it waits a random delay
 * and then plays the command's state on its animators. Both groups are created in Initialize and
 * used in OnEnable, so Initialize has to run first.
 */
using AlphaECS;
using AlphaECS.Unity;
using System;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;

public class EnableDisableSystem : SystemBehaviour {
    IGroup enablers;
    IGroup enablables;

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory) {
        base.Initialize(eventSystem, poolManager, groupFactory);
        enablers = CreateGroup(typeof(EnablerComponent));
        enablables = CreateGroup(typeof(EnablableComponent));
    }

    public override void OnEnable() {
        base.OnEnable();

        enablers.OnAdd().Subscribe((enablerEntity) => {
            var enabler = enablerEntity.GetComponent<EnablerComponent>();

            // Set callback for changed preferences. Command handling is controlled by Enablables below.
            enabler.OnPointerClickAsObservable()
                    .Where((e) => !e.dragging)
                    .Subscribe((e) => {
                        // Each enablable subscription below reads this published preference.
                        // Clicks that end a drag are filtered out, so dragging across an enabler
                        // does not switch preferences.
                        EventSystem.Publish(new EnablerPreferenceChangedEvent(enabler.Preference));
                    }).AddTo(enabler.Disposer).AddTo(Disposer);
        }).AddTo(Disposer);

        enablables.OnAdd().Subscribe((enablableEntity) => {
            var enablableComponent = enablableEntity.GetComponent<EnablableComponent>();

            // Adds the entity's own Animator to the list only once, so an entity whose Animator is
            // already listed is not played twice.
            if (enablableEntity.HasComponent<Animator>() && !enablableComponent.Animators.Contains(enablableEntity.GetComponent<Animator>())) {
                enablableComponent.Animators.Add(enablableEntity.GetComponent<Animator>());
            }

            // Handle for this entity's pending delayed play. Every event this entity receives
            // shares it, so a newer matching command cancels one that is still waiting.
            IDisposable animatorDisposer = null;

            EventSystem.OnEvent<EnablerPreferenceChangedEvent>()
                .Where( _ => enablableComponent.Preference != null )
                .Subscribe((changedPreference) => {
                // The outer loop runs over this entity's types and the inner loop over the event's
                // commands. The first command whose Type equals a type's EnablableType is
                // scheduled, and then the handler returns, so later matches are ignored. For
                // example, with types [A, B] and commands [B, A], type A finds command A second
                // and schedules it, and B is never checked.
                foreach (Enablable enablable in enablableComponent.Preference.Types) {
                    // A null preference value in the event skips every type, so nothing is played.
                    if (changedPreference.Preference.Value == null) { continue; }
                    foreach (EnablableCommand enablableCommand in changedPreference.Preference.Value.Enablables) {
                        if (enablableCommand.Type != enablable.EnablableType) {
                            continue;
                        }

                        if (animatorDisposer != null) {
                            animatorDisposer.Dispose();
                        }

                        // The delay is drawn between DelayMinMax.x and DelayMinMax.y seconds. If x
                        // equals y, the delay is fixed.
                        animatorDisposer = Observable.Timer(TimeSpan.FromSeconds(
                            UnityEngine.Random.Range(enablableCommand.DelayMinMax.x, enablableCommand.DelayMinMax.y)
                            )).Subscribe((_) => {
                                // Skip animators not visible in hierarchy
                                foreach (var animator in enablableComponent.Animators) {
                                    var commandName = AnimatorCommandData.AsString(enablableCommand.Command);
                                    // Plays only on animators that are active in the hierarchy and
                                    // whose layer has a state named after the command. Playback
                                    // restarts at normalized time 0.
                                    if (animator.gameObject.activeInHierarchy && animator.HasState(enablable.EnablableLayer, Animator.StringToHash(commandName))) {
                                        animator.Play(Animator.StringToHash(commandName), enablable.EnablableLayer, 0f);
                                    }
                                }

                        }).AddTo(enablableComponent.Disposer).AddTo(Disposer);


                        return;
                    }
                }
            }).AddTo(enablableComponent.Disposer).AddTo(Disposer);
        }).AddTo(Disposer);
    }
}

/// <summary>
/// Maps each AnimatorCommands value to the animator state name that EnableDisableSystem plays.
/// </summary>
public static class AnimatorCommandData {

    static readonly System.Collections.Generic.Dictionary<AnimatorCommands, string> CommandStringTable = new System.Collections.Generic.Dictionary<AnimatorCommands, string>() {
        { AnimatorCommands.None,             "None" },
        { AnimatorCommands.Enabling,         "Enabling" },
        { AnimatorCommands.Disabling,        "Disabling" },
        { AnimatorCommands.Activating,       "Activating" },
        { AnimatorCommands.Deactivating,     "Deactivating" },
        { AnimatorCommands.Maximizing,       "Maximizing" },
        { AnimatorCommands.Minimizing,       "Minimizing" },
        { AnimatorCommands.Unlocking,        "Unlocking" },
        { AnimatorCommands.Locking,          "Locking" },
        { AnimatorCommands.Interactable,     "Interactable" },
        { AnimatorCommands.NotInteractable,  "NotInteractable" },
        { AnimatorCommands.Hinting,          "Hinting" },
    };

    public static string AsString(this AnimatorCommands command) {
        // The indexer throws KeyNotFoundException for any value that is not in the table.
        return CommandStringTable[command];
    }

}
