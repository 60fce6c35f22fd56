/*
 * Moves food items into a food processor while its processing speed is positive, and turns their
 * progress into a processed amount. When a processor entity appears, speed changes start or stop a
 * per-frame loop. TryAddItem feeds that loop through tracking lists that every processor shares.
 * Items absorbed while the processor runs are added after a half-second delay. A camera target
 * other than the blender hands all tracked items back to physics and empties the lists. A change
 * in outside food pieces opens every processor's animator, but only while the camera target is
 * Blender, Recipe or None.
 */
using System;
using System.Collections.Generic;
using AlphaECS;
using AlphaECS.Unity;

using UniRx;

using UnityEngine;
using System.Linq;

using Zenject;

public class FoodProcessingSystem : SystemBehaviour
{
    /// <summary>
    /// Injected by Zenject; it supplies the camera streams used in OnEnable.
    /// </summary>
    [Inject] StreamSystem StreamSystem {
        get; set;
    }

    IGroup foodProcessors;
    /// <summary>
    /// Names of the shader properties that TryAddItem writes on item materials; the camera handler
    /// sets Clip back to 0.
    /// </summary>
    const string Clip = "_Clip";
    const string Position = "_Position";
    const string Radius = "_Radius";

    /// <summary>
    /// TryAddItem fills these three lists together. A zero speed clears only itemGameObjects and
    /// the direction table, so the rigidbody and renderer lists are emptied only by the camera
    /// handler.
    /// </summary>
    List<GameObject> itemGameObjects = new List<GameObject>();
    List<Rigidbody> itemRigidbodies = new List<Rigidbody>();
    List<MeshRenderer> itemRenderers = new List<MeshRenderer>();
    /// <summary>
    /// Stores each item's last vertical direction, 1 or -1, or 0 once the item is finished.
    /// </summary>
    Dictionary<GameObject, int> itemDirectionsTable = new Dictionary<GameObject, int>();

    /// <summary>
    /// Wait applied to items entering the absorber before TryAddItem runs for them.
    /// </summary>
    TimeSpan absorberDelay = TimeSpan.FromSeconds(0.5f);

    IGroup outsideFood;

    public FoodProcessingSystem()
    {
    }

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);

        foodProcessors = CreateGroup(new HashSet<Type>
        {
            typeof(FoodProcessorComponent),
            typeof(Animator),
        });

        outsideFood = CreateGroup(new HashSet<Type> {
            typeof(OutsideFoodComponent)
        });
    }

    public override void OnEnable()
    {
        base.OnEnable();

        // If the camera has foucesed on any other than the blender, clear the blender of food
        StreamSystem.CameraStream
            .Where(cc => cc.CameraTarget.Value.Type != CameraTargetTag.Blender)
            .Subscribe(_ =>
            {
                foreach (var rend in itemRenderers)
                {
                    if (rend != null)
                    {
                        rend.material.SetFloat(Clip, 0);
                    }
                }

                foreach (var rb in itemRigidbodies)
                {
                    if (rb != null)
                    {
                        // Makes the item dynamic again and puts every child collider back on the
                        // food layer, undoing what TryAddItem set.
                        rb.isKinematic = false;
                        var colliders = rb.GetComponentsInChildren<Collider>(true);
                        foreach (var col in colliders)
                        {
                            col.gameObject.layer = LayerUtilities.FoodLayer;
                        }
                    }
                }
                itemRenderers.Clear();
                itemRigidbodies.Clear();
                itemGameObjects.Clear();
                itemDirectionsTable.Clear();
            })
            .AddTo(Disposer);
        foodProcessors.OnAdd().Subscribe(entity =>
        {
            var foodProcessor = entity.GetComponent<FoodProcessorComponent>();
            var animator = entity.GetComponent<Animator>();

            // Holds the current per-frame subscription, so a new speed value replaces the old loop
            // and does not run beside it.
            IDisposable updateLoop = null;
            foodProcessor.CurrentProcessingSpeed
                .DistinctUntilChanged()
                .Subscribe(speed =>
            {
                if (updateLoop != null)
                {
                    updateLoop.Dispose();
                }

                if (speed > 0)
                {
                    // Picks up items that were already in the absorber when the speed became
                    // positive.
                    foreach (var item in foodProcessor.Absorber.Items)
                    {
                        TryAddItem(foodProcessor, item.gameObject);
                    }

                    float processedPercentage = 0f;

                    float processIncrement = 0;
                    // Measured once per speed change, from clip plane to item target, and used as
                    // the 0% end of the InverseLerp below.
                    float startingDistance = Vector3.Distance(foodProcessor.ClipPlane.position, foodProcessor.ItemTarget.position);
                    updateLoop = Observable
                        .EveryUpdate()
                        .Where(_ => foodProcessor.CurrentProcessingSpeed.Value > 0 && itemGameObjects.Count > 0)
                        .Subscribe(_ =>
                        {
                            // Rebuilt from zero each frame; each item adds at most 1/Count.
                            processedPercentage = 0;
                            processIncrement = 1f / itemGameObjects.Count;
                            foreach (var item in itemGameObjects)
                            {
                                // The stored direction flips every frame. A new item gets 1 (down
                                // at full speed), then -1 (up at half speed), then 1 again, so it
                                // jiggles while sinking overall. A stored 0 stays 0 and the item
                                // stops moving.
                                int direction = itemDirectionsTable.ContainsKey(item) ? -1 * itemDirectionsTable[item] : 1;
                                float descentSpeed = (direction != -1 ? 1f : 0.5f) * foodProcessor.CurrentProcessingSpeed.Value;
                                float dragSpeed = foodProcessor.CurrentProcessingSpeed.Value * 10;

                                var toCenter = foodProcessor.ItemTarget.position - item.transform.position;
                                var toCenterNormalized = toCenter.normalized;

                                // Only the y part of the direction to the target is used, so items
                                // move straight down or up and never sideways.
                                var movement = new Vector3(0, toCenterNormalized.y * direction, 0) * descentSpeed * Time.deltaTime;
                                item.transform.Translate(movement, Space.World);

                                if (itemDirectionsTable.ContainsKey(item))
                                {
                                    itemDirectionsTable[item] = direction;
                                }
                                else
                                {
                                    itemDirectionsTable.Add(item, direction);
                                }

                                var currentYDistance = item.transform.position.y - foodProcessor.ItemTarget.position.y;

                                // An item counts as done when it is less than 0.175 above the
                                // target, at or below it, or already marked 0. The 0 keeps it
                                // counted as done and still in later frames.
                                if (currentYDistance < 0.175f
                                || item.transform.position.y <= foodProcessor.ItemTarget.position.y
                                || itemDirectionsTable[item] == 0)
                                {
                                    processedPercentage += processIncrement;
                                    itemDirectionsTable[item] = 0;
                                }
                                else
                                {
                                    // Partial credit by height. For example, with startingDistance
                                    // 1, a y distance of 0.5 and two items, InverseLerp gives 0.5,
                                    // so the item adds 0.25.
                                    processedPercentage += Mathf.InverseLerp(startingDistance, 0, currentYDistance) / itemGameObjects.Count;
                                }
                                // Once the running total reaches 0.9, it is snapped to 1.
                                processedPercentage = processedPercentage >= 0.9f ? 1 : processedPercentage;
                            }
                            // A total of 1 sets ProcessedAmount equal to CurrentAmount.
                            foodProcessor.ProcessedAmount.Value = processedPercentage * foodProcessor.CurrentAmount.Value;
                        }).AddTo(Disposer).AddTo(foodProcessor.Disposer);
                }
                else
                {
                    // A zero speed stops tracking the items, but their kinematic state and clip
                    // settings stay until the camera handler runs.
                    itemGameObjects.Clear();
                    itemDirectionsTable.Clear();
                }
            })
            .AddTo(Disposer)
            .AddTo(foodProcessor.Disposer);

            // The speed is checked when the item arrives, not after the delay. TryAddItem's
            // Contains check keeps an item from being added twice.
            foodProcessor
            .Absorber
            .Items
            .ObserveAdd()
            .Select(e => e.Value)
            .Where(item => foodProcessor.CurrentProcessingSpeed.Value > 0)
            .Delay(absorberDelay)
            .Subscribe(item =>
            {
                TryAddItem(foodProcessor, item);
            })
            .AddTo(Disposer)
            .AddTo(foodProcessor.Disposer)
            .AddTo(foodProcessor.Absorber.Disposer);
        }).AddTo(Disposer);

        // Latest camera target type, read by the outside-food filter. It is None until the stream
        // emits.
        var cameraTargetType = CameraTargetTag.None;
        StreamSystem
            .CameraTargetStream
            .DistinctUntilChanged()
            .Subscribe(cameraTarget =>
        {
            cameraTargetType = cameraTarget.Type;
        })
        .AddTo(Disposer)
        .AddTo(StreamSystem.Disposer);

        outsideFood
            .OnAdd()
            .Subscribe(entity =>
            {   
                var ofComp = entity.GetComponent<OutsideFoodComponent>();
                // Any change in piece count, up or down, opens every food processor.
                ofComp
                    .Pieces
                    .ObserveCountChanged()
                    .Where(_ => cameraTargetType == CameraTargetTag.Blender || cameraTargetType == CameraTargetTag.Recipe || cameraTargetType == CameraTargetTag.None)
                    .Subscribe(_ =>
                    {
                        foreach (var blenderEntity in foodProcessors.Entities)
                        {
                            var foodProcessor = blenderEntity.GetComponent<FoodProcessorComponent>();
                            var animator = blenderEntity.GetComponent<Animator>();

                            animator.SetBool(AnimatorParameters.IsOpen, true);
                        }
                    })
                    .AddTo(Disposer)
                    .AddTo(ofComp.Disposer);
            })
            .AddTo(Disposer);
    }

    /// <summary>
    /// Returns early if the item is already tracked. Otherwise it clips the item's material to the
    /// processor's sphere and records the item. It then makes the item kinematic so the update
    /// loop's Translate alone moves it, and moves its colliders to the ignore-physics layer. Last,
    /// it recomputes CurrentAmount.
    /// </summary>
    void TryAddItem(FoodProcessorComponent foodProcessor, GameObject item)
    {
        if (itemGameObjects.Contains(item))
        {
            return;
        }

        var rb = item.GetComponent<Rigidbody>();
        var rend = item.GetComponent<MeshRenderer>();

        rend.material.SetFloat(Clip, 1);
        rend.material.SetFloat(Radius, foodProcessor.Radius);
        rend.material.SetVector(Position, foodProcessor.Center.position);

        itemGameObjects.Add(item);
        itemRigidbodies.Add(rb);
        itemRenderers.Add(rend);

        rb.isKinematic = true;
        var colliders = item.GetComponentsInChildren<Collider>(true);
        foreach (var col in colliders)
        {
            col.gameObject.layer = LayerUtilities.IgnorePhysicsLayer;
        }

        // Counts outside food entities with at least one non-null piece whose first view transform
        // is an active object that is currently in this processor's absorber.
        int outsideFoodCount =
            outsideFood.Entities
                .Where(oe =>
                {
                    var comp = oe.GetComponent<OutsideFoodComponent>();

                    if (comp.Pieces == null || comp.Pieces.Count <= 0)
                    {
                        return false;
                    }

                    return comp.Pieces.Any(e =>
                    {
                        if(e != null)
                        {
                            if(e.HasComponent<ViewComponent>())
                            {
                                var transform = e.GetComponent<ViewComponent>().Transforms[0];
                                if(transform != null && transform.gameObject.activeSelf)
                                {
                                    if(foodProcessor.Absorber.Items.Contains(transform.gameObject))
                                        return true;
                                }
                            }
                        }
                        return false;
                    });
                })
            .Count();
        // ProcessedAmount is truncated before the count is added. For example, 2.7 processed and 3
        // matching outside entities give 5.
        foodProcessor.CurrentAmount.Value = (int)foodProcessor.ProcessedAmount.Value + outsideFoodCount;
    }
}
