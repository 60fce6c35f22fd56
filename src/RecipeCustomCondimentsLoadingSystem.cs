/*
 * Spawns condiment boxes under this object when a recipe starts and destroys them all when a
 * recipe is completed or restarted. Smoothie recipes use the smoothie list, and every other recipe
 * except None uses the normal list. Spawned objects are tracked per recipe type, so a start for a
 * type already spawned does nothing until the next clear.
 */
using AlphaECS;
using AlphaECS.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

public class RecipeCustomCondimentsLoadingSystem : SystemBehaviour
{
    public List<GameObject> NormalItems = new List<GameObject>();
    public List<GameObject> SmoothieItems = new List<GameObject>();
    /// <summary>
    /// One entry per recipe type spawned since the last clear; the entry is added before its items
    /// are instantiated.
    /// </summary>
    Dictionary<RecipeType, List<GameObject>> InstantiatedItems = new Dictionary<RecipeType, List<GameObject>>();

    [Inject]
    StreamSystem StreamSystem { get; set; }

    [Inject]
    StageNavigationEntities StageNavigationEntities { get; set; }
    
    public override void OnEnable()
    {
        base.OnEnable();

        // Completion and restart share one handler. It destroys every spawned object of every
        // recipe and empties the map, which lets the next start spawn again.
        this.StreamSystem.RecipeCompletedAndFaded.Merge(this.StreamSystem.RecipeRestartedAndFaded).Where(e => e != null).Subscribe(_ =>
        {
            foreach (var item in InstantiatedItems)
            {
                item.Value.ForEachRun(go =>
                {
                    GameObject.Destroy(go);
                });
            }
            InstantiatedItems.Clear();

        }).AddTo(Disposer);

        StreamSystem.RecipeStartedAndFaded.Where(e => e != null).Subscribe(_ =>
        {
            // RecipeName is read from the current stage event at each start, so the spawned set
            // follows whatever stage is current at that moment.
            if (InstantiatedItems.ContainsKey(StageNavigationEntities.CurrentStageEvent.RecipeName)) return;

            List<GameObject> addedItems = null;

            // RecipeType.None has no items, so nothing is spawned and no entry is added.
            if (StageNavigationEntities.CurrentStageEvent.RecipeName == RecipeType.None)
            {
                return;
            }
            else if (StageNavigationEntities.CurrentStageEvent.RecipeName == RecipeType.Smoothie)
            {
                addedItems = SmoothieItems;
            }
            else
            {
                addedItems = NormalItems;
            }

            InstantiatedItems.Add(StageNavigationEntities.CurrentStageEvent.RecipeName, new List<GameObject>());

            addedItems.ForEachRun(prefab =>
            {
                // HACK: to Prevent from naming instantiated object by the object prefab name
                var previousPrefabName = prefab.name;
                prefab.name = "CondimentsBox";
                GameObject goInstantiated = PrefabFactory.Instantiate(prefab, transform, true);
                prefab.name = previousPrefabName;

                InstantiatedItems[StageNavigationEntities.CurrentStageEvent.RecipeName].Add(goInstantiated);
            });

        }).AddTo(Disposer);
    }
}
