/*
 * Customers pay for their meal when their Animator fires an animation event whose string parameter
 * is "Pay". As each customer entity joins the group, a subscription is set up for that customer.
 * It sets the number of coins from the sign of the eater's total affection and marks the customer
 * as paid. It then finds the seat holding this customer's transform, spawns that many coins that
 * jump from the customer's coin anchor to the seat's coin anchor, and publishes the count. The
 * per-customer subscription is tied to the view's Disposer, and the group subscription to the
 * system's.
 */
using System.Linq;
using AlphaECS;
using AlphaECS.Unity;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

public class CustomerPaymentSystem : SystemBehaviour
{
    IGroup customers;
    IGroup seats;

    const string Pay = "Pay";

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);

        customers = CreateGroup(typeof(ViewComponent), typeof(CustomerComponent), typeof(Animator));
        seats = CreateGroup(typeof(SeatComponent));
    }

    public override void OnEnable()
    {
        base.OnEnable();

        customers.OnAdd().Subscribe(entity => {

            var viewComponent = entity.GetComponent<ViewComponent>();
            var animator = entity.GetComponent<Animator>();
            var customer = entity.GetComponent<CustomerComponent>();
            var eater = entity.GetComponent<EaterComponent>();

            EventSystem.OnEvent<AnimationEventProxy>().Where(e => e.Animator == animator && e.AnimationEvent.stringParameter == Pay).ObserveOnMainThread().Subscribe(delegate (AnimationEventProxy _)
            {
                var coins = 0;

                // Only the sign of the affection matters. For example, -2 gives 3 coins, 0 gives 6
                // and 5 gives 9, and the ladder covers every value.
                if (eater.TotalAffectionLevel.Value < 0)
                {
                    coins = 3;
                }
                else if (eater.TotalAffectionLevel.Value == 0)
                {
                    coins = 6;
                }
                else if (eater.TotalAffectionLevel.Value > 0)
                {
                    coins = 9;
                }

                customer.HasPaid = true;

                // The seat is matched by the transform that CustomerSystem writes into the seat's
                // CustomerTransform when the customer sits.
                var seatComponent = seats.Entities.Select(e => e.GetComponent<SeatComponent>()).Where(sc => sc.CustomerTransform.Value == customer.transform).FirstOrDefault();

                for (int i = 0; i < coins; i++)
                {
                    var coinGo = PrefabFactory.Instantiate(customer.CoinPrefab);
                    // One random offset of up to 0.05 on x and z is applied to both the spawn
                    // point and the target, so the coins land spread the same way they started.
                    Vector3 displacement = new Vector3(Random.Range(-0.05f, 0.05f), 0, Random.Range(-0.05f, 0.05f));
                    coinGo.transform.position = customer.CoinAnchor.position + displacement;

                    var coinRigidbody = coinGo.transform.GetComponent<Rigidbody>();
                    // The coin stays kinematic while the tween moves it and is handed back to
                    // physics only in OnComplete, so it settles onto the seat afterwards.
                    coinRigidbody.isKinematic = true;

                    var coinTargetPosition = seatComponent.CoinAnchor.position;
                    coinTargetPosition += displacement;
                    // Target height is the midpoint of start and anchor heights; e.g. start y 1.0
                    // and anchor y 0.6 give 0.8. The jump uses power 0, one jump and 0.2 seconds.
                    coinTargetPosition.y = (coinGo.transform.position.y + coinTargetPosition.y) * 0.5f;

                    coinGo.transform.DOJump(coinTargetPosition, 0, 1, 0.2f, false).
                        OnComplete(() => { coinRigidbody.isKinematic = false; });
                }

                // The second argument matches the 0.2-second coin tween.
                EventSystem.Publish(new CoinsCollectedEvent(coins, 0.2f, 0f));
            }).AddTo(viewComponent.Disposer);
        }).AddTo(Disposer);
    }
}
