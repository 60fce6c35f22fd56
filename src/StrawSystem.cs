/*
 * Moves each straw toward the lips of the closest seated customer while that customer is drinking
 * from it, and eases it back to its starting spot otherwise. customerMouths is kept in step with
 * SeatedCustomers.Entities: lips are appended on add and removed by index just before removal, so
 * the same index addresses the same customer in both lists. Every frame, Update chooses the
 * customer by mouth distance and the follow speed by that customer's body-layer animator state.
 */
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using UnityEngine;

using System.Collections.Generic;
using Zenject;

    public class StrawSystem : SystemBehaviour
    {
        [Inject] SeatedCustomers SeatedCustomers { get; set; }

        private IGroup straws;
        private IGroup eaters;
        /// <summary>
        /// Parallel to SeatedCustomers.Entities; Update relies on the indices matching.
        /// </summary>
        private List<Transform> customerMouths = new List<Transform>();

        /// <summary>
        /// SmoothDamp smooth times, roughly the seconds taken to catch up: 0.1 while the drink is
        /// being caught, 0.01 while drinking so the straw sticks tightly to the lips, and 0.1 when
        /// returning.
        /// </summary>
        [SerializeField] private float startSmoothTime = .1f;
        [SerializeField] private float loopSmoothTime = .01f;
        [SerializeField] private float endSmoothTime = .1f;
        /// <summary>
        /// One velocity field is passed by ref to every SmoothDamp call here, for all straws.
        /// </summary>
        private Vector3 followVelocity;

        public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
        {
            base.Initialize(eventSystem, poolManager, groupFactory);

            straws = CreateGroup(new HashSet<System.Type>() { typeof(StrawComponent), typeof(Animator)});
            eaters = CreateGroup(new HashSet<System.Type>() { typeof(EaterComponent), typeof(Animator)});
        }

        public override void OnEnable()
        {
            base.OnEnable();

            straws.OnAdd().Subscribe(entity =>
            {
                var strawComponent = entity.GetComponent<StrawComponent>();
                // Stored as a local position, so the straw returns relative to its parent even
                // after the drink has moved.
                strawComponent.StartingLocalPosition = strawComponent.Target.localPosition;
            }).AddTo(Disposer);

            SeatedCustomers.OnAdd().Subscribe(entity =>
            {
                var eaterComponent = entity.GetComponent<EaterComponent>();
                customerMouths.Add(eaterComponent.Lips);
            }).AddTo(Disposer);

            SeatedCustomers.OnPreRemove().Subscribe(entity =>
            {
                // Taken in the pre-remove callback while the entity is still listed, so the index
                // still matches customerMouths.
                var index = SeatedCustomers.Entities.IndexOf(entity);
                customerMouths.RemoveAt(index);
            }).AddTo(Disposer);
        }

        public override void OnDisable()
        {
            base.OnDisable();
            // The list is refilled from SeatedCustomers when the system is enabled again.
            customerMouths.Clear();
        }

        private void Update()
        {
            foreach (var entity in straws.Entities)
            {
                var viewComponent = entity.GetComponent<ViewComponent>();
                var strawComponent = entity.GetComponent<StrawComponent>();
                if (customerMouths == null || customerMouths.Count == 0)
                {
                    ReturnToStartingPosition(strawComponent);
                    continue;
                }
                var closestCustomerMouth = viewComponent.Transforms[0].FindClosestTransform(customerMouths);
                var customerIndex = customerMouths.IndexOf(closestCustomerMouth);
                // Indexing SeatedCustomers with the mouth's index depends on the two lists staying
                // parallel.
                var eaterComponent = SeatedCustomers.Entities[customerIndex].GetComponent<EaterComponent>();

                var animator = SeatedCustomers.Entities[customerIndex].GetComponent<Animator>();
                var layerIndex = animator.GetLayerIndex(CharacterLayers.Body);
                // The straw follows only while it sits under the food this customer caught, and
                // the animator state picks the smoothing time.
                if (eaterComponent.CaughtFood != null && viewComponent.Transforms[0].IsChildOf(eaterComponent.CaughtFood.transform) && animator.State(layerIndex) == CharacterStates.DrinkCatch)
                {
                    strawComponent.Target.position = Vector3.SmoothDamp(strawComponent.Target.position, eaterComponent.Lips.position, ref followVelocity, startSmoothTime);
                }
                else if (eaterComponent.CaughtFood != null && viewComponent.Transforms[0].IsChildOf(eaterComponent.CaughtFood.transform) && animator.State(layerIndex) == CharacterStates.DrinkConsume)
                {
                    strawComponent.Target.position = Vector3.SmoothDamp(strawComponent.Target.position, eaterComponent.Lips.position, ref followVelocity, loopSmoothTime);
                }
                else
                {
                    ReturnToStartingPosition(strawComponent);
                }
            }
        }

        private void ReturnToStartingPosition(StrawComponent strawComponent)
        {
            // Works in local space to match StartingLocalPosition.
            strawComponent.Target.localPosition = Vector3.SmoothDamp(strawComponent.Target.localPosition, strawComponent.StartingLocalPosition, ref followVelocity, endSmoothTime);
        }
    }
