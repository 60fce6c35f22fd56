/*
 * Keeps a pool of hidden, scaled copies of decoration prefabs, hands one out when the player
 * starts dragging an unlocked, affordable shop item, and takes it back when the drag target is
 * cleared. The pool is filled after the first of several game-flow signals per enable, by
 * instantiating WarmUpCount copies for each decoration item the group's OnAdd reports. A second
 * pipeline, built per coin entity and per decoration item, reads the shared Pool dictionary: drag
 * start takes the first live instance out of its prefab's list, and a cleared target puts it back
 * hidden. Items that fail the unlock or price check play a confirming animation instead.
 */
using System.Collections.Generic;
using System.Linq;
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using UnityEngine;
using Zenject;

public static class DecorationUtilities
{
    /// <summary>
    /// Scale multiplier applied to each pooled instance when it is created; it is a mutable static,
    /// so changing it affects only instances created afterwards.
    /// </summary>
    public static float ScaleFactor = 1.25f;
}

public class DragDecorationSystem : SystemBehaviour
{
    /// <summary>
    /// Copies instantiated into the pool per added decoration item; two items sharing one prefab
    /// leave two copies in that prefab's list.
    /// </summary>
    private const int WarmUpCount = 1;

    private IGroup DecorationItemEntities;
    private IGroup CoinsEntities;

    /// <summary>
    /// Maps a source prefab to its hidden instances; entries are appended on warm-up and on return,
    /// and removed when handed to a drag or found destroyed.
    /// </summary>
    private Dictionary<GameObject, List <GameObject>> Pool       = new Dictionary <GameObject, List <GameObject>>();
    /// <summary>
    /// Holds the warm-up subscription so it can be cleared before a new one is created when
    /// OnEnable's trigger fires.
    /// </summary>
    private CompositeDisposable                       ItemDisposer = new CompositeDisposable();

    /// <summary>
    /// TryGetValue below overwrites this with the pool's own list for the prefab, so removing from
    /// it changes the pool directly.
    /// </summary>
    private List <GameObject> SelectedItems = new List <GameObject>();
    /// <summary>
    /// Scratch list of destroyed entries found ahead of the first live instance; emptied after each
    /// scan.
    /// </summary>
    private List <GameObject> RemoveItems   = new List <GameObject>();

    [Inject] private StageNavigationEntities StageNavigationEntities { get; set; }
    [Inject] private StreamSystem            StreamSystem            { get; set; }
    [Inject] private GameDataSystem          GameData                { get; set; }

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);
        // Animator is part of the filter because the refusal path plays an animation on the item.
        DecorationItemEntities = CreateGroup(typeof (DecorationItemComponent), typeof (DragComponent), typeof(Animator));
        CoinsEntities          = CreateGroup(typeof (CoinComponent), typeof (PlayerDataComponent));
    }

    public override void OnEnable()
    {
        base.OnEnable();

        // FirstOrDefault takes whichever signal comes first and completes, so the warm-up below is
        // set up at most once per enable: next frame when this is not the first meal, a recipe
        // completing or restarting after its fade, or the camera going idle on the cleaning
        // target. The true or false value passed on is not used.
        Observable.FirstOrDefault(Observable.Merge(Observable.Merge(
                        Observable.NextFrame().Where(_ => !GameData.IsFirstMeal.Value).Select(_ => true),
                        StreamSystem.RecipeCompletedAndFaded
                                    .Where(e => e != null)
                                    .Select(_ => false)),
                        StreamSystem.RecipeRestartedAndFaded.Where(e => e != null).Select(_ => false),
                        StreamSystem.CameraStream.Where(cc => cc.CameraTarget.Value.Type == CameraTargetTag.Cleaning && cc.State.Value == CameraState.Idle).Select(_ => true)))
                  .Subscribe (force =>
                  {
                      // Drops a warm-up subscription left from an earlier trigger so items are not
                      // warmed up by both.
                      ItemDisposer.Clear();
                      // Items without an ItemPrefab get no pool entry; their drag start falls into
                      // the refusal branch below instead.
                      DecorationItemEntities.OnAdd ()
                                  .Select(entity => entity.GetComponent <DecorationItemComponent>())
                                  .Where(di => di.ItemPrefab != null)
                                  .Subscribe (di =>
                                   {
                                       // Reuses an existing list for this prefab, so copies
                                       // accumulate across items sharing a prefab.
                                       var goList = !Pool.ContainsKey(di.ItemPrefab) ? new List <GameObject>() : Pool[di.ItemPrefab];

                                       for (var i = 0; i < WarmUpCount; i++)
                                       {
                                           // Copies are parented to this system's transform,
                                           // scaled by ScaleFactor (a prefab at scale 1 becomes
                                           // 1.25), and hidden until a drag claims them.
                                           var go = PrefabFactory.Instantiate(di.ItemPrefab, transform, true);
                                           go.transform.localScale *= DecorationUtilities.ScaleFactor;
                                           go.SetActive(false);
                                           goList.Add(go);
                                       }
                                        // Stores the list under the prefab whether it is new or an
                                        // existing one grown in place.
                                        if (Pool.ContainsKey(di.ItemPrefab))
                                        {
                                            Pool[di.ItemPrefab] = goList;
                                        }
                                        else
                                        {
                                            Pool.Add(di.ItemPrefab, goList);
                                        }
                                   })
                                  .AddTo(Disposer)
                                  .AddTo(ItemDisposer);
                  })
                  .AddTo(Disposer);

        CoinsEntities.OnAdd()
                     .Subscribe(coinsEntity =>
                      {
                          // Each coin entity gets its own per-item subscriptions, whose
                          // affordability checks read this coin component.
                          var coinComponent = coinsEntity.GetComponent <CoinComponent>();

                          DecorationItemEntities.OnAdd().
                                                 Subscribe(entity =>
                                                  {
                                                      var decorationItemComponent = entity.GetComponent
                                                      <DecorationItemComponent>();

                                                      var dragComponent = entity.GetComponent <DragComponent>();
                                                      var animator = entity.GetComponent<Animator>();

                                                      // Both flags are cleared; the handed-out instance is
                                                      // instead recycled into the pool by the Target
                                                      // subscription below.
                                                      dragComponent.DestroyTargetAfterReleaseTrue  = false;
                                                      dragComponent.DestroyTargetAfterReleaseFalse = false;
                                                      // The instance this item currently has out of the
                                                      // pool, shared only by this item's return and
                                                      // hand-out handlers.
                                                      GameObject target = null;

                                                      // When the drag target becomes null while an
                                                      // instance is out, it is hidden, appended back to
                                                      // its prefab's list, and forgotten, so the next drag
                                                      // takes one from the pool again.
                                                      dragComponent.Target.DistinctUntilChanged()
                                                                   .Where (t => t == null && target != null)
                                                                   .Subscribe(_ =>
                                                                    {
                                                                        target.SetActive(false);
                                                                        Pool[decorationItemComponent.ItemPrefab].Add(target);
                                                                        target = null;

                                                                    })
                                                                   .AddTo(Disposer)
                                                                   .AddTo(dragComponent.Disposer);

                                                      // Only the change to true passes, so the hand-out
                                                      // runs at the start of each drag and not on release.
                                                      dragComponent.Dragging.DistinctUntilChanged()
                                                                   .Where(b =>
                                                                    {
                                                                        return b;
                                                                    }
                                                                   )
                                                                   .Subscribe(_ =>
                                                                    {
                                                                        // Same unlock and price rule as the desaturation
                                                                        // check in DeductCoinsAfterPlacedDecorationSystem
                                                                        // (level and coins both inclusive), plus a set
                                                                        // prefab.
                                                                        if (decorationItemComponent.ItemPrefab != null &&
                                                                            GameData.PlayerLevel.Value >= decorationItemComponent.ItemLevel &&
                                                                            coinComponent.Amount.Value >= decorationItemComponent.Price)
                                                                        {
                                                                            if (Pool.TryGetValue(decorationItemComponent.ItemPrefab, out SelectedItems))
                                                                            {

                                                                                // Take the first live instance; Unity's null check
                                                                                // is also true for destroyed objects, so destroyed
                                                                                // entries ahead of it are collected for removal.
                                                                                // Example: [destroyed, A, B] gives target A and
                                                                                // RemoveItems [destroyed].
                                                                                foreach (var g in SelectedItems)
                                                                                {
                                                                                    if (g != null) {
                                                                                        target = g;
                                                                                        break;
                                                                                    };
                                                                                    RemoveItems.Add(g);
                                                                                }

                                                                                // Removal happens after the scan because a List
                                                                                // cannot be changed while foreach enumerates it.
                                                                                foreach (var g in RemoveItems)
                                                                                {
                                                                                        SelectedItems.Remove(g);

                                                                                }
                                                                                RemoveItems.Clear();
                                                                                // The instance becomes the drag Target, starts at
                                                                                // the touch point and is shown, then leaves the pool
                                                                                // so no other drag takes it; continuing the example,
                                                                                // the list ends as [B].
                                                                                if (target != null)
                                                                                {
                                                                                    dragComponent.Target.Value = target;
                                                                                    target.transform.position = dragComponent.TouchObject.transform.position;
                                                                                    target.SetActive(true);

                                                                                    SelectedItems.Remove(target);                                                                        
                                                                                    Pool[decorationItemComponent.ItemPrefab] = SelectedItems;
                                                                                }
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            // Refusal feedback for locked, unaffordable or
                                                                            // prefab-less items: plays the Confirming state on
                                                                            // animator layer 1.
                                                                            animator.Play(AnimatorParameters.Confirming,1);
                                                                        }
                                                                    })
                                                                   .AddTo(Disposer)
                                                                   .AddTo(coinComponent.Disposer)
                                                                   .AddTo(dragComponent.Disposer);
                                                  })
                                                 .AddTo(Disposer)
                                                 .AddTo(coinComponent.Disposer);
                      })
                     .AddTo(Disposer);
    }
}
