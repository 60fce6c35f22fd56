/*
 * Manages the barbecue's selectable tools through a pool of instances keyed by tool prefab. On
 * each recipe start, one inactive instance is created for each tool prefab not yet pooled, or a
 * pooled prefab's instances are hidden. This covers tool entities without a recipe tag or tagged
 * with that recipe. Once a camera entity, a stove entity and the barbecue move panel toggle are
 * all available, each tool's toggle drives selection. Selecting takes a live instance from its
 * prefab's list, activates it, switches the heater's heat type and publishes tool-change events.
 * Deselecting or disabling returns the active instance to the pool. A camera reaching idle on a
 * cleaning target destroys every pooled instance.
 */
using System;
using Zenject;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using System.Collections.Generic;
using AlphaECS;
using AlphaECS.Unity;
using UnityEngine;
using UnityEngine.EventSystems;

public class SwitchBarbequeToolSystem : SystemBehaviour
{
    /// <summary>
    /// The instance currently in use. While set, it is out of its pool list, and it is added back
    /// to Pool[BarbequePrefab] on release.
    /// </summary>
    private GameObject BarbequeTool;
    /// <summary>
    /// Prefab key of the current or last selected tool, used to find the list the active instance
    /// returns to.
    /// </summary>
    private GameObject BarbequePrefab;
    /// <summary>
    /// Per prefab, the instances not in use. Entries can compare as null once destroyed, and those
    /// are dropped when a tool is picked.
    /// </summary>
    private Dictionary<GameObject, List<GameObject>> Pool = new Dictionary<GameObject, List<GameObject>>();
    private const int WarmUpCount = 1;
    /// <summary>
    /// Holds the per-recipe warm-up subscriptions, so a new recipe or a cleanup cancels the
    /// previous warm-up without touching the other subscriptions.
    /// </summary>
    private CompositeDisposable ToolDisposer = new CompositeDisposable();
    /// <summary>
    /// Filled by TryGetValue with the pool's own list rather than a copy, so removals from it
    /// change the pool directly.
    /// </summary>
    private List<GameObject> SelectedTools = new List<GameObject>();
    /// <summary>
    /// Scratch list of null entries found while picking a tool; it is emptied after each use.
    /// </summary>
    private List<GameObject> RemoveTools = new List<GameObject>();

    #region zenject

    [Inject]
    private StreamSystem StreamSystem { get; set; }

    [Inject]
    public CameraEntities CameraEntities { get; set; }

    [Inject]
    public StageToggleEntities StageToggleEntities { get; set; }

    [Inject]
    public StageNavigationEntities StageNavigationEntities { get; set; }

    #endregion

    private IGroup BarbecueToolEntities;
    private IGroup BarbecueStoveEntities;

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);
        BarbecueStoveEntities = CreateGroup(new[] { typeof(BarbecueComponent), typeof(HeaterComponent), typeof(StageToggle) });
        BarbecueToolEntities = CreateGroup(new[] { typeof(BarbecueToolComponent), typeof(StageToggle) });
    }

    public override void OnEnable()
    {
        base.OnEnable();

        // The combine below waits until this stream yields the panel toggle before wiring any
        // tool.
        var barbecueMovePanelStream = StageToggleEntities.GetStageToggleAsync("BarbecuePanel/Container", true);

        this.StreamSystem.CameraStream
            .Subscribe(cc => 
            {
                if (cc.CameraTarget.Value.Type != CameraTargetTag.Cleaning) return;
                if (cc.State.Value != CameraState.Idle) return;
                // Cleanup runs only when the camera is idle on a cleaning target.
                ToolDisposer.Clear();
                // The active tool goes back to its list first, so it is destroyed with the rest.
                if (BarbequeTool != null)
                {
                    Pool[BarbequePrefab].Add(BarbequeTool);
                    BarbequeTool = null;
                }
                // All pooled instances are destroyed, including the one just returned. The cleared
                // pool makes the next recipe start create fresh instances.
                StartCoroutine(DestroyUtilities.Destroy(Pool.Values.ToList(), 0f));
                Pool.Clear();
            }).AddTo(Disposer);

        this.StreamSystem.RecipeStartedAndFaded
            .Where(e => e != null)
            .Subscribe(e =>
            {
                var recipeTag = e.GetComponent<RecipeTagComponent>();
                // Cancelling the previous warm-up subscription before making a new one keeps only
                // the current recipe's filter active.
                ToolDisposer.Clear();
                BarbecueToolEntities.OnAdd()
                    .Where(entity => !entity.HasComponent<RecipeTagComponent>() || (entity.HasComponent<RecipeTagComponent>() && entity.GetComponent<RecipeTagComponent>().RecipeName == recipeTag.RecipeName))
                    .Select(entity => entity.GetComponent<BarbecueToolComponent>())
                    .Where(bt => bt.ToolPrefab != null)
                    .Subscribe(bt =>
                    {
                        if (!Pool.ContainsKey(bt.ToolPrefab))
                        {
                            // The key is known to be absent in this branch, so this always builds
                            // a new list.
                            List<GameObject> pooledTools = !Pool.ContainsKey(bt.ToolPrefab) ? new List<GameObject>() : Pool[bt.ToolPrefab];
                            // With WarmUpCount at 1, each prefab gets a single inactive instance,
                            // parented to this system's transform.
                            for (int i = 0; i < WarmUpCount; i++)
                            {
                                GameObject tool = PrefabFactory.Instantiate(bt.ToolPrefab, this.transform, true);
                                tool.SetActive(false);
                                pooledTools.Add(tool);
                            }

                            Pool.Add(bt.ToolPrefab, pooledTools);
                        }
                        else
                        {
                            // A prefab that is already pooled just has its instances hidden,
                            // skipping destroyed ones.
                            foreach (GameObject tool in Pool[bt.ToolPrefab])
                            {
                                if (tool != null)
                                    tool.SetActive(false);
                            }
                        }
                    }).AddTo(Disposer).AddTo(ToolDisposer);
            }).AddTo(Disposer);
            

        // CombineLatest runs the selector on any new camera, stove or panel value once all three
        // have emitted. Each run attaches a fresh set of subscriptions.
        this.CameraEntities.OnAdd()
           .CombineLatest(BarbecueStoveEntities.OnAdd(), barbecueMovePanelStream, (nestedCameraEntity, stoveEntity, barbecueMovePanel) =>
           {
               var barbecueComponent = stoveEntity.GetComponent<BarbecueComponent>();
               var heaterComponent = stoveEntity.GetComponent<HeaterComponent>();
               var cameraComponent = nestedCameraEntity.GetComponent<CameraComponent>();
               // The depth at combine time is the base value. A skewer triples it, e.g. 0.2
               // becomes 0.6, and any other tool restores 0.2.
               var startingDepth = heaterComponent.HeatDepth;

               barbecueComponent.CurrentToolType.DistinctUntilChanged().Subscribe(currentToolType =>
               {
                   if (currentToolType == BarbecueToolType.Skewer)
                       heaterComponent.HeatDepth = (startingDepth * 3);
                   else
                       heaterComponent.HeatDepth = startingDepth;

               }).AddTo(Disposer);
               /// Init the tool when arriving at the barbecue.
               /// Select the tool in the panel
               /// Determine the prefab to instantiate
               #region init tool

               BarbecueToolEntities.OnAdd().Subscribe(entity =>
               {
                   var toolComponent = entity.GetComponent<BarbecueToolComponent>();
                   var toggle = entity.GetComponent<StageToggle>();
                   // Emits true each time the toggle switches from off to on.
                   var toolSelected = toggle
                       .isOn
                       .DistinctUntilChanged()
                       .Where(b => b)
                       .Select(_ => true);

                   // Merges selection, as true, with the tool component being disabled during
                   // Step2, as false.
                   var popping = Observable.Merge(toolSelected, toolComponent.OnDisableAsObservable().Where(_ => this.StageNavigationEntities.CurrentStepStage.Value.Step == Step.Step2).Select(_ => false));

                   // Releasing the pointer on a tool whose toggle is off switches it on, which
                   // feeds toolSelected.
                   toolComponent.OnPointerUpAsObservable().Where(_ => !toggle.IsOn).Subscribe(_ => toggle.IsOn = true).AddTo(Disposer).AddTo(toolComponent.Disposer).AddTo(barbecueComponent.Disposer);
                   popping.Subscribe(b =>
                   {
                       // Any active instance is hidden and returned to its prefab's list, and
                       // CurrentTool is set to null, before another is chosen.
                       if (BarbequeTool != null)
                       {
                            BarbequeTool.SetActive(false);
                            Pool[BarbequePrefab].Add(BarbequeTool);
                            BarbequeTool = null;
                            barbecueComponent.CurrentTool.Value = BarbequeTool;
                       }

                       // On disable (false), a toggle that is on is switched off; on selection,
                       // the value written is true, so the toggle stays on.
                       if (toggle.IsOn)
                            toggle.IsOn = b;

                   }).AddTo(Disposer).AddTo(barbecueComponent.Disposer).AddTo(heaterComponent.Disposer);

                   toolSelected.Where(_ => toolComponent.ToolPrefab != null).Subscribe(_ =>
                   {
                       BarbequePrefab = toolComponent.ToolPrefab;

                       /// Check if we have a free object in our pool
                       if (Pool.TryGetValue(this.BarbequePrefab, out SelectedTools))
                       {
                           // Takes the first non-null instance. Null entries before it are
                           // gathered for removal, while any after it remain.
                           foreach (var tool in SelectedTools)
                           {
                               if (tool != null)
                               {
                                   BarbequeTool = tool;
                                   break;
                               }
                               else
                               {
                                   RemoveTools.Add(tool);
                               }
                           }

                           // Removal happens after the loop because changing a list while
                           // enumerating it with foreach throws.
                           foreach(var rTool in RemoveTools)
                           {
                               SelectedTools.Remove(rTool);
                           }
                           RemoveTools.Clear();

                           /// Set component and Activate the tool
                           if (BarbequeTool != null)
                           {
                               barbecueComponent.CurrentTool.Value = BarbequeTool;

                               // Grill maps to grill heat and every other tool type to fry. The
                               // first supported heat type is overwritten to match.
                               if (toolComponent.ToolType == BarbecueToolType.Grill)
                               {
                                   heaterComponent.HeatType.Value = HeatType.Grill;
                                   heaterComponent.SupportedHeatTypes[0] = HeatType.Grill;
                               }
                               else
                               {
                                   heaterComponent.HeatType.Value = HeatType.Fry;
                                   heaterComponent.SupportedHeatTypes[0] = HeatType.Fry;
                               }

                               BarbequeTool.SetActive(true);
                               // The chosen instance leaves its list while in use, so the same
                               // instance is not picked again until it is returned.
                               SelectedTools.Remove(BarbequeTool);
                               Pool[BarbequePrefab] = SelectedTools;

                               EventSystem.Publish(new BBQToolChanged(BarbequeTool.transform));
                               // The tool type is set before the second event, so that event
                               // carries the new type.
                               barbecueComponent.CurrentToolType.Value = toolComponent.ToolType;
                               EventSystem.Publish(new BBQToolChangedEvent(barbecueComponent.CurrentToolType.Value));
                           }
                       }

                   }).AddTo(Disposer).AddTo(toolComponent.Disposer).AddTo(heaterComponent.Disposer);

                   // Each time the camera becomes idle, a target other than the barbecue closes
                   // it. On the barbecue, having no tool or zero heat intensity turns the move
                   // panel toggle on.
                   cameraComponent.State.DistinctUntilChanged().Where(state => state == CameraState.Idle).Subscribe(state => {
                       if(cameraComponent.CameraTarget.Value.Type != CameraTargetTag.Barbecue)
                       {
                           barbecueComponent.IsOpen.Value = false;
                       }
                       else if(barbecueComponent.CurrentTool.Value == null || heaterComponent.HeatIntensity.Value == 0f)
                       {
                           barbecueMovePanel.IsOn = true;
                       }
                   }).AddTo(Disposer).AddTo(barbecueComponent.Disposer).AddTo(cameraComponent.Disposer);

               }).AddTo(Disposer).AddTo(barbecueComponent.Disposer).AddTo(cameraComponent.Disposer);
               #endregion

               // The returned value is unused; the selector exists only to run the setup once all
               // three inputs are present.
               return true;
           }).Subscribe().AddTo(Disposer);
    }
}
