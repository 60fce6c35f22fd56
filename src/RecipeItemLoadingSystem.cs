/*
 * Spawns the item sets for the ordered recipe when a recipe starts, and destroys them when a
 * recipe restarts or feeding completes. The recipe type comes from the latest RecipeOrderedEvent
 * and is held in a local that both handlers capture. It picks one of six public ItemSet lists.
 * Each prefab is placed at the default position and rotation from its TransformDataComponent, or
 * at the origin with no rotation if it has none.
 */
using AlphaECS;
using AlphaECS.Unity;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Zenject;

public class RecipeItemLoadingSystem : SystemBehaviour
{
    public List<ItemSet> PastaItems = new List<ItemSet>();
    public List<ItemSet> PizzaItems = new List<ItemSet>();
    public List<ItemSet> SaladItems = new List<ItemSet>();
    public List<ItemSet> SandwichItems = new List<ItemSet>();
    public List<ItemSet> WokItems = new List<ItemSet>();
    public List<ItemSet> SmoothieItems = new List<ItemSet>();

    /// <summary>
    /// One entry per recipe type spawned since the last clear; a second start for the same type
    /// returns early.
    /// </summary>
    Dictionary<RecipeType, List<GameObject>> InstantiatedItems = new Dictionary<RecipeType, List<GameObject>>();

    [Inject]
    StreamSystem StreamSystem { get; set; }

    public override void OnEnable()
    {
        base.OnEnable();

        // Starts as Pasta, so a start before any order spawns the pasta sets; each order then
        // overwrites it.
        var recipeType = RecipeType.Pasta;

        EventSystem.OnEvent<RecipeOrderedEvent>().Subscribe(e =>
        {
            recipeType = e.Recipe.GetComponent<RecipeTagComponent>().RecipeName;

        }).AddTo(Disposer);

        StreamSystem.RecipeStartedAndFaded.Where(e => e != null).Subscribe(_ =>
        {
            if (InstantiatedItems.ContainsKey(recipeType)) return;

            List<ItemSet> addedItems = null;

            // These are separate ifs rather than else-ifs, but each compares against a different
            // type, so at most one matches.
            if (recipeType == RecipeType.Pasta)
            {
                addedItems = PastaItems;
            }
            if (recipeType == RecipeType.Pizza)
            {
                addedItems = PizzaItems;
            }
            if (recipeType == RecipeType.Salad)
            {
                addedItems = SaladItems;
            }
            if (recipeType == RecipeType.Sandwich)
            {
                addedItems = SandwichItems;
            }
            if (recipeType == RecipeType.Wok)
            {
                addedItems = WokItems;
            }

            if(recipeType == RecipeType.Smoothie)
            {
                addedItems = SmoothieItems;
            }

            InstantiatedItems.Add(recipeType, new List<GameObject>());

            addedItems.ForEachRun(set => {

                set.Items.ForEachRun(prefab =>
                {
                    var transformData = prefab.GetComponent<TransformDataComponent>();

                    Vector3 pos = transformData != null ? transformData.DefaultPosition : Vector3.zero;
                    // Euler turns the stored per-axis degrees into a rotation; for example, (0,
                    // 90, 0) turns the object's forward axis to face world +X.
                    Quaternion rot = transformData != null ? Quaternion.Euler(transformData.DefaultRotation) : Quaternion.identity;

                    GameObject goInstantiated = PrefabFactory.Instantiate(prefab, transform, true);

                    // Position and rotation are set after instantiation, in world space,
                    // overriding wherever the factory placed the object.
                    goInstantiated.transform.position = pos;
                    goInstantiated.transform.rotation = rot;

                    InstantiatedItems[recipeType].Add(goInstantiated);

                }); 

            });

        }).AddTo(Disposer);

        // Restart and feeding completion are both mapped to true and merged, so one handler clears
        // the items for either.
        StreamSystem.RecipeRestartedAndFaded.Where(e => e != null)
        .Select(_ => true)
        .Merge(StreamSystem.FeedingCompleted.Select(_ => true))
        .Subscribe(_ =>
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
    }
}
