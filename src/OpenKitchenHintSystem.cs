/*
 * Runs a cycle of animated "open kitchen" hints for the camera targets during stage 1, step 2,
 * while the camera looks at the fridge. Hint entities are registered by tag in hintsTable, and
 * layerTable holds the index of each animator's OpenKitchenHint layer. On each progression event
 * it updates the list of targets already visited, stops the running cycle and sends active hints
 * to their Disabling state. It then picks candidate tags from inventory, heating and slicing state
 * and starts a timer that shows one candidate at random every five seconds. The IsHinting flag set
 * on each hint component lets other systems react to the hint being shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AlphaECS;
using AlphaECS.Unity;

using UnityEngine;

using UniRx;

using Zenject;
using UnityEngine.UI;

public static class OpenKitchenHintStates
{
    /// <summary>
    /// Full-path hashes of the form "Layer.State", compared against and passed to Animator.Play on
    /// the OpenKitchenHint layer.
    /// </summary>
    public static int Enabling = Animator.StringToHash("OpenKitchenHint.Enabling");
    public static int Enabled = Animator.StringToHash("OpenKitchenHint.Enabled");
    public static int Disabling = Animator.StringToHash("OpenKitchenHint.Disabling");
    public static int Disabled = Animator.StringToHash("OpenKitchenHint.Disabled");
}

public class OpenKitchenHintSystem : SystemBehaviour
{
    [Inject] private StreamSystem StreamSystem;
    [Inject] private InventoryEntities inventoryEntities;

    private Group openKitchenHints;
    private IGroup slicables;
    private IGroup heatables;

    private Dictionary<CameraTargetTag, Animator> hintsTable = new Dictionary<CameraTargetTag, Animator>();
    private Dictionary<Animator, int> layerTable = new Dictionary<Animator, int>();
    /// <summary>
    /// Targets already visited during a later step; they are kept out of the cycle until the camera
    /// returns to the Table, which empties this list.
    /// </summary>
    [SerializeField] private List<CameraTargetTag> clearedHints = new List<CameraTargetTag>();
    /// <summary>
    /// Candidate tags for the next cycle, rebuilt on every progression event.
    /// </summary>
    [SerializeField] private List<CameraTargetTag> hintsToPlay = new List<CameraTargetTag>();
    private IDisposable hintsCycle;

    private const string zenleTixAnimatorName = "Panda";
    private const string blenderName = "Blender";
    private const string bbqName = "BBQStove";
    private const string openKitchenHintLayerName = "OpenKitchenHint";

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);

        openKitchenHints = CreateGroup(typeof(OpenKitchenHintComponent), typeof(Animator));
        slicables = CreateGroup(typeof(SliceComponent), typeof(VolumeComponent));
        heatables = CreateGroup(typeof(HeatableComponent));
    }

    public override void OnEnable()
    {
        base.OnEnable();

        openKitchenHints.OnAdd()
            .Subscribe(entity =>
            {
                var animator = entity.GetComponent<Animator>();
                var hint = entity.GetComponent<OpenKitchenHintComponent>();
                // Dictionary.Add throws if two hint entities share a tag or an animator, so each
                // tag needs exactly one hint entity.
                hintsTable.Add(hint.Tag, animator);
                layerTable.Add(animator, animator.GetLayerIndex(openKitchenHintLayerName));
            })
            .AddTo(Disposer);

        openKitchenHints.OnPreRemove()
            .Subscribe(entity =>
            {
                // Removes the entity's own tag and animator, whatever order the dictionaries list
                // them in.
                var hintTag = entity.GetComponent<OpenKitchenHintComponent>().Tag;
                hintsTable.Remove(hintTag);
                var animator = entity.GetComponent<Animator>();
                layerTable.Remove(animator);
            })
            .AddTo(Disposer);

        StreamSystem.ProgressionStream
            .Subscribe(evt =>
            {
                // The tag, not the target, which is null where no camera target matched the stage.
                var cameraTargetTag = evt.CameraTargetTag;

                if (cameraTargetTag == CameraTargetTag.Table)
                {
                    clearedHints.Clear();
                }

                // The Fridge is never marked as visited, and a Step1 event never marks anything,
                // so for example looking at the Recipe target during step 2 removes the Recipe
                // hint from later cycles.
                if (!clearedHints.Contains(cameraTargetTag) && cameraTargetTag != CameraTargetTag.Fridge && evt.State.Step != Step.Step1)
                {
                    clearedHints.Add(cameraTargetTag);
                }

                // Stops the previous timer before hintsToPlay is rebuilt, so an old cycle never
                // plays from the new list.
                if (hintsCycle != null)
                {
                    hintsCycle.Dispose();
                }

                hintsToPlay.Clear();

                // disable active hints when the camera moves
                foreach (var hint in hintsTable.Values)
                {
                    var layerIndex = layerTable[hint];
                    if (hint != null && hint.gameObject.activeSelf && hint.HasState(layerIndex, OpenKitchenHintStates.Disabling))
                    {
                        TryDisablingHint(hint);
                    }
                }

                if (evt.State.Step == Step.Step2 && evt.State.Stage == Stage.Stage1)
                {
                    if (cameraTargetTag == CameraTargetTag.Fridge)
                    {
                        var emptyInventories = inventoryEntities.Entities
                            .Where(e => e.GetComponent<InventoryComponent>().ItemPrefab.Value == null);

                        // All inventories empty means only the Fridge hint is offered; if there
                        // are no inventories at all, both counts are 0 and this branch is taken
                        // too.
                        if (emptyInventories.Count() == inventoryEntities.Entities.Count)
                        {
                            if (hintsTable.ContainsKey(CameraTargetTag.Fridge))
                                hintsToPlay.Add(CameraTargetTag.Fridge);
                        }
                        else if (emptyInventories.Count() > 0)
                        {
                            hintsToPlay.AddRange(hintsTable.Keys.ToList());
                        }
                        else if (emptyInventories.Count() == 0)
                        {
                            hintsToPlay.AddRange(hintsTable.Keys.ToList());
                            if (hintsTable.ContainsKey(CameraTargetTag.Fridge))
                            {
                                TryDisablingHint(hintsTable[CameraTargetTag.Fridge]);
                                hintsToPlay.Remove(CameraTargetTag.Fridge);
                            }
                        }

                        var heatedItems = heatables.Entities
                            .Where(e => e.GetComponent<HeatableComponent>().CookedPercent.Value > 0);

                        var slicedItems = slicables.Entities
                            .Where(e => e.GetComponent<SliceComponent>().Volume.Value != e.GetComponent<SliceComponent>().StartingVolume);

                        // The Recipe hint is dropped until at least one item has been heated or
                        // has lost volume from slicing.
                        if (heatedItems.Count() <= 0 && slicedItems.Count() <= 0)
                        {
                            hintsToPlay.Remove(CameraTargetTag.Recipe);
                        }

                        hintsToPlay.RemoveAllFrom(clearedHints);

                        TryCycleHints();
                    }
                    else if (hintsTable.ContainsKey(CameraTargetTag.Fridge))
                    {
                        TryDisablingHint(hintsTable[CameraTargetTag.Fridge]);
                    }
                }
            })
            .AddTo(Disposer);
    }

    private void TryCycleHints()
    {
        TimeSpan delayTime = TimeSpan.FromSeconds(5f);
        TimeSpan waitTime = TimeSpan.FromSeconds(5f);

        // Snapshot that the timer uses up. With [Fridge, Recipe], the tick at 5 s plays one of
        // them at random, the tick at 10 s plays the other, and the tick at 15 s refills from the
        // field and starts over.
        var hintsToPlay = this.hintsToPlay.ToList();

        hintsCycle = Observable.Timer(delayTime, waitTime)
            .Subscribe(_ =>
            {
                foreach (var hint in hintsTable.Values)
                {
                    TryDisablingHint(hint);
                    // Animators named Blender or BBQStove, or whose names contain the Panda name,
                    // stay enabled after disabling; every other animator is switched off until it
                    // is chosen.
                    if (!hint.name.Contains(zenleTixAnimatorName) && hint.name != blenderName && hint.name != bbqName)
                    {
                        hint.enabled = false;
                    }
                }

                if (hintsToPlay.Count <= 0)
                {
                    hintsToPlay = this.hintsToPlay.ToList();
                }

                // The field list can also be empty, and then the tick shows nothing.
                if (hintsToPlay.Count <= 0)
                {
                    return;
                }

                // Unity's integer Random.Range excludes the maximum, so the index is always valid.
                var randHint = UnityEngine.Random.Range(0, hintsToPlay.Count);
                var hintTag = hintsToPlay[randHint];

                foreach (var entity in openKitchenHints.Entities)
                {
                    var hint = entity.GetComponent<OpenKitchenHintComponent>();

                    // Marks only the chosen tag as hinting, which GenericStageHintSystem watches
                    // to hide its own hints.
                    hint.IsHinting.Value = hint.Tag == hintTag;
                }

                hintsTable[hintTag].enabled = true;
                hintsTable[hintTag].Play(OpenKitchenHintStates.Enabling);

                hintsToPlay.RemoveAt(randHint);
            })
            .AddTo(Disposer);
    }

    /// <summary>
    /// Sends the animator to Disabling on its hint layer unless that layer is already disabling or
    /// disabled, so the animation does not restart. Throws if the animator was never registered in
    /// layerTable.
    /// </summary>
    private void TryDisablingHint(Animator animator)
    {
        var layerIndex = layerTable[animator];

        if (animator.State(layerIndex) != OpenKitchenHintStates.Disabling &&
             animator.State(layerIndex) != OpenKitchenHintStates.Disabled)
        {
            animator.Play(OpenKitchenHintStates.Disabling, layerIndex);
        }
    }
}
