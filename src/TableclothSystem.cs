/*
 * Handles each tablecloth entity through three subscriptions. When a progression state reaches
 * Step4 of Stage1, the pool of hidden spot objects is topped up. A FoodEatenEvent marks the cloth
 * dirty and turns on hidden spots near the food, unless it is filtered out. A later change of
 * IsDirty to false, made by SpongeSystem once most spots are wiped, destroys this system's
 * children and the pool. The sorting-order table is shared by all tablecloths handled here, so
 * each prefab keeps a single order.
 */
using AlphaECS;
using AlphaECS.Unity;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;
using EventSystem = AlphaECS.EventSystem;

/// <summary>
/// Spawns a pool of hidden dirt spots, shows some near eaten food, and plays the cleanup effect
/// when the cloth turns clean, reporting cleaning under way and finished as a CleaningEvent.
/// </summary>
public class TableclothSystem : SystemBehaviour
{
    [Inject] StreamSystem StreamSystem;
    IGroup tablecloths;
    IGroup dishParts;
    Dictionary<GameObject, int> sortingOrderTable = new Dictionary<GameObject, int>();
    int sortingOrder;
    const string cleaningSuccess = "cleaning/success";

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);

        tablecloths = CreateGroup(new HashSet<System.Type>()
        {
            typeof(TableclothComponent),
            typeof(DirtComponent),
            typeof(ViewComponent)
        });
        dishParts = CreateGroup(new HashSet<System.Type>()
        {
            typeof(DishPartComponent)
        });
    }

    public override void OnEnable()
    {
        base.OnEnable();

        tablecloths.OnAdd().Subscribe(entity =>
        {
            var tablecloth = entity.GetComponent<TableclothComponent>();
            var dirt = entity.GetComponent<DirtComponent>();
            var view = entity.GetComponent<ViewComponent>();

            // Skip(1) drops the first distinct value, so the cleanup runs only on a later switch
            // to false, e.g. true then false.
            dirt.IsDirty
                .DistinctUntilChanged()
                .Skip(1)
                .Where(b => !b)
                .Subscribe(b =>
                {
                    tablecloth.CleanUpParticle.Play();
                    EventSystem.Publish<AudioEvent>(new AudioEvent { EventName = cleaningSuccess, Options = new AudioOptions { PlayType = PlayType.Play } });

                    var tableclothSprites = new List<GameObject>();

                    // These are children of this system's own transform, which is also the parent
                    // given to new spots.
                    for (var i = 0; i < transform.childCount; i++)
                    {
                        tableclothSprites.Add(transform.GetChild(i).gameObject);
                    }

                    StartCoroutine(DestroyUtilities.Destroy(tableclothSprites, 0));
                    StartCoroutine(DestroyUtilities.Destroy(tablecloth.DirtySpotsPool, 0));
                    EventSystem.Publish(new CleaningEvent(true));
                })
                .AddTo(Disposer)
                .AddTo(view.Disposer);

            StreamSystem.ProgressionStream
                .Where(s => s.State.Step == Step.Step4 && s.State.Stage == Stage.Stage1)
                .Subscribe(s =>
                {
                    // Only missing hidden spots are created: RaycastNum 20 with 5 hidden non-null
                    // spots creates 15, and Max(0) stops a negative count when more are hidden
                    // than RaycastNum.
                    var dirtyNum = tablecloth.RaycastNum - tablecloth.DirtySpotsPool.Where(g => g != null && !g.activeSelf).Count();

                    dirtyNum = Mathf.Max(0, dirtyNum);

                    for (var i = 0; i < dirtyNum; i++)
                    {
                        var prefab = tablecloth.DirtySpotPrefabs[UnityEngine.Random.Range(0, tablecloth.DirtySpotPrefabs.Length)];
                        var g = PrefabFactory.Instantiate(prefab, transform, true);
                        var sr = g.GetComponent<SpriteRenderer>();
                        // Random flips on both axes vary the look of spots made from the same
                        // prefab.
                        sr.flipX = (UnityEngine.Random.Range(0, 2) == 0) ? true : false;
                        sr.flipY = (UnityEngine.Random.Range(0, 2) == 0) ? true : false;
                        g.SetActive(false);

                        // Each prefab gets one sorting order the first time it is used; the
                        // counter starts at 0, so the first prefab gets -1, the next -2, and later
                        // copies reuse their prefab's value.
                        if (sortingOrderTable.ContainsKey(prefab))
                        {
                            sr.sortingOrder = sortingOrderTable[prefab];
                        }
                        else
                        {
                            sortingOrder--;
                            sr.sortingOrder = sortingOrder;
                            sortingOrderTable.Add(prefab, sortingOrder);
                        }

                        tablecloth.DirtySpotsPool.Add(g);
                    }
                })
                .AddTo(Disposer)
                .AddTo(view.Disposer);

            EventSystem.OnEvent<FoodEatenEvent>()
                .Where(_ =>
                {
                    // An event is ignored only when more than two dish parts exist and more than
                    // two of them are inactive, e.g. 5 parts with 3 inactive.
                    var parts = dishParts.Entities.Select(d => d.GetComponent<DishPartComponent>().gameObject).ToArray();

                    if (parts.Count() > 2 && parts.Where(d => d.activeSelf == false).Count() > 2)
                        return false;
                    else
                        return true;
                })
               .Subscribe(f =>
               {
                   var entityTransform = f.Food.transform;
                   // The direction runs horizontally from the character to the food, so spots
                   // spread out on the side away from the character.
                   var dir = entityTransform.position - f.Character.GetComponent<ViewComponent>().Transforms[0].position;
                   dir.y = 0;
                   dir = dir.normalized;
                   // Setting dirty is what later lets a switch to clean trigger the cleanup
                   // effect; cleaning is then under way.
                   dirt.IsDirty.Value = true;
                   EventSystem.Publish(new CleaningEvent(false));

                   // The closest point on the area's bounds, which is the food's own position when
                   // the food lies inside them.
                   var edgePoint = tablecloth.ConstrainArea.ClosestPointOnBounds(entityTransform.position);
                   var spotPosition = Vector3.zero;

                   // Runs ceil(RaycastNum / 2) times: RaycastNum 5 gives i = 0, 1, 2.
                   for (var i = 0; i < 0.5f * tablecloth.RaycastNum; ++i)
                   {
                       var distance = Random.Range(tablecloth.RangeMin, tablecloth.RangeMax);
                       var angle = Random.Range(-tablecloth.RangeAngle, tablecloth.RangeAngle);
                       // The direction is turned by a random angle within plus or minus RangeAngle
                       // around the vertical and scaled by a random distance between RangeMin and
                       // RangeMax.
                       spotPosition = edgePoint + distance * (Quaternion.AngleAxis(angle, Vector3.up) * dir).normalized;
                       // The point is pulled back into the area's bounds and lifted slightly above
                       // the cloth.
                       spotPosition = tablecloth.ConstrainArea.ClosestPointOnBounds(spotPosition);
                       spotPosition += 0.015f * Vector3.up;

                       // The first hidden spot is reused; when none is left, this pass places
                       // nothing.
                       var g = tablecloth.DirtySpotsPool.Where(spot => spot.activeSelf == false).FirstOrDefault();
                       if (g != null)
                       {
                           g.SetActive(true);
                           g.transform.position = spotPosition;

                           var sr = g.GetComponent<SpriteRenderer>();
                           // The spot takes the food's colour with alpha clamped to 0.3–1, so food
                           // with alpha 0.1 gives 0.3.
                           sr.color = new Color(f.Food.Color.r, f.Food.Color.g, f.Food.Color.b, Mathf.Clamp(f.Food.Color.a, 0.3f, 1f));
                       }
                   }
               })
               .AddTo(Disposer)
               .AddTo(view.Disposer);
        })
        .AddTo(Disposer);
    }
}
