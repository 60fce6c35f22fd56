/*
 * When a draggable pourer finishes pouring onto a dish, spawns a condiment prefab under that dish,
 * copies the pourer's flavour levels onto it and publishes a record of the added condiment.
 * Pourers are entities with both a pour and a drag component. Their pour state is watched for
 * Completed while the drag component still reports a hit object, and that hit object decides which
 * dishes receive the condiment.
 */
using AlphaECS;
using AlphaECS.Unity;
using System.Linq;
using UniRx;
using UnityEngine;

public class PourableCondimentSystem : SystemBehaviour
{
    IGroup Dishes;
    IGroup Pourers;
    public GameObject PourableCondimentPrefab;

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);
        Dishes = CreateGroup(typeof(DishComponent));
        Pourers = CreateGroup(typeof(PourComponent), typeof(DragComponent));
    }

    public override void OnEnable()
    {
        base.OnEnable();
        // DelayFrame(1) waits one frame after the entity joins the group before its components are
        // read.
        Pourers.OnAdd().DelayFrame(1).Subscribe(entity =>
        {
            var pour = entity.GetComponent<PourComponent>();
            var drag = entity.GetComponent<DragComponent>();
            var spicy = entity.GetComponent<SpicyComponent>();
            var pepper = entity.GetComponent<PepperComponent>();
            var sour = entity.GetComponent<SourComponent>();
            var salty = entity.GetComponent<SaltyComponent>();

            // A pourer with none of the four flavour components never subscribes, so it never
            // spawns anything.
            if (spicy == null && pepper == null && sour == null && salty == null) return;

            // DistinctUntilChanged makes repeated Completed values with no other state between
            // them trigger only once.
            pour.State
                .DistinctUntilChanged()
                .Where(state => state == PourState.Completed && drag.HitObject.Value != null)
                .Subscribe(_ =>
                {
                    // A dish matches if the hit object is one of its ingredients or its parent, or
                    // if the hit object is the dish or inside it and its layer is in the drag mask.
                    Dishes.Entities.Select(e => e.GetComponent<DishComponent>()).Where(dc =>
                    {
                        return dc.Ingredients.Contains(drag.HitObject.Value.transform) ||
                                dc.transform.parent == drag.HitObject.Value.transform ||
                                (drag.HitObject.Value.transform.IsChildOf(dc.transform) && drag.draggerMask.Contains(drag.HitObject.Value.layer));
                    })
                    .ForEachRun(dc =>
                    {
                        // Runs for every matching dish, so a hit that matches several dishes
                        // spawns one condiment in each.
                        var go = PrefabFactory.Instantiate(PourableCondimentPrefab, dc.transform, true);

                        // Only the flavours the pourer carries are copied; any other flavour
                        // values on the spawned object stay as the prefab set them.
                        if(spicy != null)
                        {
                            go.GetComponent<SpicyComponent>().Level = spicy.Level;
                        }
                        if (pepper != null)
                        {
                            go.GetComponent<PepperComponent>().Level = pepper.Level;
                        }
                        if (sour != null)
                        {
                            go.GetComponent<SourComponent>().Level = sour.Level;
                        }
                        if (salty != null)
                        {
                            go.GetComponent<SaltyComponent>().Level = salty.Level;
                        }

                        EventSystem.Publish(new CondimentAddedRecord(go));
                    });

                }).AddTo(Disposer).AddTo(pour.Disposer);

        }).AddTo(Disposer);
    }
}
