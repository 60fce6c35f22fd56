/*
 * Places decorations bought from a drag-and-drop tray onto a customer's side of the counter. It
 * wires reactive subscriptions over entity groups: item prefabs are instantiated as hidden
 * decoration objects under their group once a meal starts, and dragging a matching tray item shows
 * the object when the drag ends in an allowed spot. Seat and coin entities supply the checks for
 * an occupied seat and enough coins. When the camera settles on the cleaning view, every shown
 * decoration is dismissed and hidden again.
 */
using System;
using System.Linq;
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

public class PlaceDecorationSystem : SystemBehaviour {
    /// <summary>
    /// Filled as seat entities arrive: index 0 becomes LeftSeat, and any other index becomes
    /// RightSeat. Both stay null until then, which the drop checks treat as an empty seat.
    /// </summary>
    private SeatComponent LeftSeat;
    private SeatComponent RightSeat;

    private IGroup DecorationItemEntities;
    private IGroup DecorationGroupEntities;
    private IGroup DecorationObjectEntities;
    private IGroup SeatsEntities;
    private IGroup CoinEntities;

    [Inject]
    StreamSystem StreamSystem { get; set; }

    [Inject]
    StageNavigationEntities StageNavigationEntities { get; set; }

    [Inject]
    GameDataSystem GameData { get; set; }

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory) {
        base.Initialize (eventSystem, poolManager, groupFactory);

        // Tray items need both components, because the drag handlers come from DragComponent and
        // the matching prefab and price come from DecorationItemComponent.
        DecorationItemEntities = CreateGroup (typeof(DecorationItemComponent), typeof(DragComponent));
        DecorationGroupEntities = CreateGroup (typeof(DecorationGroupComponent));
        DecorationObjectEntities = CreateGroup (typeof(DecorationObjectComponent));
        SeatsEntities = CreateGroup (typeof(SeatComponent));
        CoinEntities = CreateGroup (typeof(CoinComponent), typeof(PlayerDataComponent));
    }

    /// <summary>
    /// Holds the prefab-instantiation subscription so that it is disposed before it is made again.
    /// It is also added to Disposer, so disabling the system disposes it too.
    /// </summary>
    private CompositeDisposable ItemDisposer = new CompositeDisposable();

    public override void OnEnable () {
        base.OnEnable ();

        // hide decoration in washing machine when player swipe to cleaning page
        // open swipe-able panels and set panels
        StreamSystem.CameraStream.Subscribe (cc => {
            // Acts only once the camera has finished moving to the cleaning target. Any other
            // target, or a camera still in motion, leaves decorations as they are.
            if (cc.CameraTarget.Value.Type != CameraTargetTag.Cleaning || cc.State.Value != CameraState.Idle) {
                return;
            }

            foreach (var _do in DecorationObjectEntities.Entities.Select (e => e.GetComponent<DecorationObjectComponent> ())) {
                // Only shown objects are reset. The event is published before the state changes,
                // so the object still has its old state when it is sent.
                if (_do.State.Value != DecorationState.Idle && _do.State.Value != DecorationState.NormalHint) {
                    EventSystem.Publish (new DismissDecorationEvent (_do));
                    _do.State.Value = DecorationState.NormalHint;
                    // This clears the group's released slot whichever object it held, so the group
                    // has no released decoration after the reset.
                    _do.Group.ReleasedObject.Value = null;
                    _do.gameObject.SetActive (false);
                }
            }
        }).AddTo (Disposer);

        // Whichever source fires first starts instantiation, and FirstOrDefault then ends the
        // merged stream, so this runs at most once per enable. If this is not the first meal, the
        // next frame starts it at once. Otherwise it waits for a completed or restarted recipe to
        // fade, ignoring null events.
        Observable.Merge (Observable.NextFrame ().Where (_ => !GameData.IsFirstMeal.Value).Select (_ => true), StreamSystem.RecipeCompletedAndFaded.Where (e => e != null).Select (_ => true), StreamSystem.RecipeRestartedAndFaded.Where (e => e != null).Select (_ => true)).FirstOrDefault ()
                .Subscribe (_ => {
                    ItemDisposer.Clear ();

                    // prepare prefab
                    DecorationGroupEntities.OnAdd ().Select (entity => entity.GetComponent<DecorationGroupComponent> ())
                        .Where (dg => dg.ItemPrefabs != null && dg.ItemPrefabs.Length > 0)
                        .Subscribe (dg => {
                        // Null entries in ItemPrefabs are skipped.
                        foreach (var prefab in dg.ItemPrefabs) {
                            if (prefab != null) {
                                var exist = false;
                                for (var i = 0; i < dg.transform.childCount; i++) {
                                    // Children are matched by name, so a prefab already under the
                                    // group is never instantiated again. Below, new
                                    // instances take the prefab's name so this check keeps working.
                                    if (dg.transform.GetChild (i).name == prefab.name) {
                                        exist = true;
                                        break;
                                    }
                                }

                                if (exist) {
                                    continue;
                                }

                                var instantiateObj = PrefabFactory.Instantiate (prefab, dg.transform, true);
                                var newDo = instantiateObj.GetComponent<DecorationObjectComponent> ();
                                // An instance without a DecorationObjectComponent is destroyed, so
                                // every child kept under a group is a usable decoration object.
                                if (newDo == null) {
                                    UnityEngine.Object.Destroy (instantiateObj);
                                    continue;
                                }

                                newDo.Group = dg;
                                newDo.Type = dg.Type;
                                newDo.Point = dg.Point;
                                // New objects start hidden in NormalHint. This is the state the
                                // drag handler needs before it accepts a matching tray item.
                                newDo.State.Value = DecorationState.NormalHint;
                                newDo.ItemPrefab.Value = prefab;
                                instantiateObj.transform.localScale *= DecorationUtilities.ScaleFactor;
                                instantiateObj.name = prefab.name;
                                instantiateObj.SetActive (false);
                            }
                        }
                    }).AddTo (Disposer).AddTo (ItemDisposer);
                }).AddTo (Disposer);

        // store seats component
        SeatsEntities
            .OnAdd ()
            .Subscribe (entity => {
                var seat = entity.GetComponent<SeatComponent> ();
                if (seat.Index == 0) {
                    LeftSeat = seat;
                } else {
                    RightSeat = seat;
                }
            })
            .AddTo (Disposer);
        
        // follow finger and set position
        // put or cancel
        CoinEntities.OnAdd ().CombineLatest (DecorationObjectEntities.OnAdd (), (coinEntity, entity) => {
            var playerCoinComponent = coinEntity.GetComponent<CoinComponent> ();
            var _do = entity.GetComponent<DecorationObjectComponent> ();
            // follow finger
            _do.ItemPrefab.DistinctUntilChanged ().Where (itemPrefab => itemPrefab != null).Subscribe (itemPrefab => {
                // The NormalHint check is made when the tray item entity is added, not when it is
                // dragged. An item added while the object is released is ignored.
                DecorationItemEntities.OnAdd ().Where (e => _do.State.Value == DecorationState.NormalHint && e.GetComponent<DecorationItemComponent> ().ItemPrefab == itemPrefab).Subscribe (e => {
                    var drag = e.GetComponent<DragComponent> ();
                    _do.Price = e.GetComponent<DecorationItemComponent> ().Price;

                    // Shared by the two subscriptions below: the pointer handlers write the latest
                    // screen position, and the follow handler reads it when the target resets.
                    var position = Vector2.zero;
                    // touch state
                    Observable.Merge (
                            Observable.Merge (
                                Observable.Merge (
                                    drag.OnBeginDragAsObservable (), 
                                    drag.OnDragAsObservable ()
                                ), 
                                drag.OnEndDragAsObservable ()
                            ), 
                            drag.OnPointerUpAsObservable ()
                        )
                        .Subscribe (input => {
                            position = input.position;
                        })
                        .AddTo (Disposer).AddTo (_do.Disposer).AddTo (drag.Disposer);
                    // follow
                    drag.Target
                        .DistinctUntilChanged ()
                        .Where (_ => _do != _do.Group.ReleasedObject.Value)
                        .Skip(1) // skip first follow because we should check screen position
                        .Subscribe (t => {
                            // Only a null target, when the drag lets go, can place the decoration.
                            // Non-null targets do nothing here.
                            if (t == null) {
                                // input.Target is gonna be null when drag start
                                // too far away to pick decoration
                                if (position.y < 168) {
                                    return;
                                }
                                // The side is chosen by screen half. For example, on a
                                // 1080-pixel-wide screen, x = 400 is under 540, so the left seat
                                // is checked.
                                var goLeft = position.x < 0.5f * Screen.width;
                                if (goLeft) {
                                    // if this is in left and left seat is empty, no need to hint drop position
                                    if (LeftSeat == null || LeftSeat.CustomerTransform.Value == null) {
                                        return;
                                    }
                                }
                                if (!goLeft) {
                                    // if this is in right and right seat is empty, no need to hint drop position
                                    if (RightSeat == null || RightSeat.CustomerTransform.Value == null) {
                                        return;
                                    }
                                }
                                // else if on left case when drop on right, also don't need to hint
                                if (_do.Point == DecorationPoint.Right && goLeft) {
                                    return;
                                }
                                // else if on right case when drop on left, also don't need to hint
                                if (_do.Point == DecorationPoint.Left && !goLeft) {
                                    return;
                                }
                                // The price may equal the coin amount: price 50 with 50 coins
                                // passes, but price 50 with 49 coins returns. No coins are
                                // deducted here.
                                if (_do.Price > playerCoinComponent.Amount.Value) {
                                    return;
                                }
                                // confirm position and show decoration
                                _do.gameObject.SetActive (true);
                                // Keeps one released decoration per group: the previous one goes
                                // back to NormalHint and is hidden before this one takes its
                                // place.
                                if (_do.Group.ReleasedObject.Value != null) {
                                    _do.Group.ReleasedObject.Value.State.Value = DecorationState.NormalHint;
                                    _do.Group.ReleasedObject.Value.gameObject.SetActive (false);
                                }
                                _do.Group.ReleasedObject.Value = _do;
                                _do.State.Value = DecorationState.Released;
                            }
                        }).AddTo (Disposer).AddTo (_do.Disposer).AddTo (drag.Disposer);
                }).AddTo (Disposer).AddTo (_do.Disposer);
            }).AddTo (Disposer).AddTo (_do.Disposer);

            // CombineLatest needs a result value, and the empty Subscribe below only keeps the
            // chain alive.
            return true; // combine latest escape
        }).Subscribe ().AddTo (Disposer);
    }
}
