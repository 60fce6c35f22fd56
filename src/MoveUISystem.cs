/*
 * Slides UI panels between the two ends of a range when their stage toggle changes. For each
 * panel, one handler maps the toggle state to a target corner, and a corner handler tweens the
 * anchored position to the matching range end in time proportional to the distance left. Clicking
 * the panel, its parent toggle closing, or a world-UI inventory item under it switching on all act
 * through the same toggle. The captured duration and tweener are shared between these handlers per
 * panel.
 */
using AlphaECS;
using AlphaECS.Unity;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public class MoveUISystem : SystemBehaviour {

    IGroup UIMoveEntities;
    IGroup InventoryItemEntities;
    
    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory) {
        base.Initialize(eventSystem, poolManager, groupFactory);

        UIMoveEntities = CreateGroup(typeof(UIMoveComponent), typeof(StageToggle));
        InventoryItemEntities = CreateGroup(typeof(InventoryItemComponent));
    }

    public override void OnEnable() {
        base.OnEnable();
        
        UIMoveEntities.OnAdd().Subscribe(entity => {
            var uiMove = entity.GetComponent<UIMoveComponent>();
            var parentToggle = uiMove.transform.parent.GetComponent<StageToggle>();
            var rect = uiMove.transform as RectTransform;
            var toggle = entity.GetComponent<StageToggle>();

            // The corner at setup is the resting corner the panel returns to when its toggle turns
            // off.
            var startCorner = uiMove.Corner.Value;
            var duration = uiMove.Duration;

            InventoryItemEntities.OnAdd().Subscribe(inventoryItemEntity => {
                var inventoryItemComponent = inventoryItemEntity.GetComponent<InventoryItemComponent>();
                // Only items on the world UI layer nested under this panel are wired; when any of
                // their toggles turns on, the panel closes one frame later.
                if (inventoryItemComponent.gameObject.layer == LayerUtilities.WorldUILayer && inventoryItemComponent.transform.IsChildOf(uiMove.transform)) {
                    var childToggles = inventoryItemComponent.GetComponentsInChildren<StageToggle>();
                    foreach (var childToggle in childToggles) {
                        // Returning leaves the rest of this item's toggles unwired, while those
                        // earlier in the array keep their subscriptions.
                        if (childToggle.GetComponent<DecorationItemComponent>() != null)
                            return;
                        
                        // The value is ignored: any matching signal turns the panel off.
                        void SetToggle(bool b) {
                            toggle.IsOn = false;
                        }

                        childToggle.isOn.DistinctUntilChanged().Where(b => b).DelayFrame(1).Subscribe(SetToggle)
                                .AddTo(Disposer)
                                .AddTo(uiMove.Disposer)
                                .AddTo(inventoryItemComponent.Disposer);
                    }

                }
            }).AddTo(Disposer).AddTo(uiMove.Disposer);

            Tweener tweener = null;
            uiMove.OnPointerClickAsObservable().Where(_ => uiMove.DismissOnClick).Subscribe(_ => {
                toggle.IsOn = !toggle.IsOn;
            }).AddTo(Disposer)
                .AddTo(uiMove.Disposer);

            // When the parent closes while this panel is open, duration is zeroed so the slide
            // back finishes at once; OnComplete restores it.
            parentToggle.isOn.DistinctUntilChanged().Where(b => !b && toggle.IsOn).Subscribe(_ => {
                duration = 0;
                toggle.IsOn = false;
            }).AddTo(Disposer)
                .AddTo(parentToggle.Disposer);

            // The first value is skipped so only later changes move the panel. On opens toward the
            // opposite end: on X a left start goes right and a right start goes left; on Y a lower
            // start goes up and an upper start goes down.
            toggle.isOn.DistinctUntilChanged().Skip(1).Subscribe(b => {
                if (b) {
                    if (uiMove.StartAxis == UIMoveAxis.X) {
                        if (startCorner == UIMoveCorner.LowerLeft || startCorner == UIMoveCorner.UpperLeft) {
                            uiMove.Corner.Value = UIMoveCorner.LowerRight;
                        }
                        else {
                            uiMove.Corner.Value = UIMoveCorner.LowerLeft;
                        }
                    }
                    else {
                        if (startCorner == UIMoveCorner.LowerRight || startCorner == UIMoveCorner.LowerLeft) {
                            uiMove.Corner.Value = UIMoveCorner.UpperLeft;
                        }
                        else {
                            uiMove.Corner.Value = UIMoveCorner.LowerLeft;
                        }
                    }
                }
                else {
                    uiMove.Corner.Value = startCorner;
                }
            }).AddTo(Disposer)
                .AddTo(uiMove.Disposer);

            uiMove.Corner.DistinctUntilChanged().Subscribe(c => {
                Vector2 endValue = Vector2.zero;
                // Left corners on X and lower corners on Y map to Range.MinValue, the others to
                // MaxValue.
                if (uiMove.StartAxis == UIMoveAxis.X) {
                    if (c == UIMoveCorner.LowerLeft || c == UIMoveCorner.UpperLeft) {
                        endValue = new Vector2(uiMove.Range.MinValue, 0);
                    }
                    else {
                        endValue = new Vector2(uiMove.Range.MaxValue, 0);
                    }
                }
                else {
                    if (c == UIMoveCorner.LowerLeft || c == UIMoveCorner.LowerRight) {
                        endValue = new Vector2(0, uiMove.Range.MinValue);
                    }
                    else {
                        endValue = new Vector2(0, uiMove.Range.MaxValue);
                    }
                }

                // Time scales the full duration by the share of the range still to travel:
                // duration 0.5, range 0 to 200, moving from 50 to 200 gives 0.5 * 150 / 200 =
                // 0.375.
                var time = duration * Vector2.Distance(rect.anchoredPosition, endValue) / Mathf.Abs(uiMove.Range.MaxValue - uiMove.Range.MinValue);
                
                // Kill() stops the running tween where it is, without its OnComplete, so the new
                // tween goes on from there in the time just scaled.
                if (tweener != null && tweener.IsPlaying())
                    tweener.Kill();
                tweener = DOTween.To(() => rect.anchoredPosition, setter => rect.anchoredPosition = setter, endValue, time);
                tweener.SetEase(Ease.OutQuad);
                tweener.OnComplete(() => {
                    rect.anchoredPosition = endValue;
                    duration = uiMove.Duration;
                    tweener = null;
                });
            }).AddTo(Disposer)
                .AddTo(uiMove.Disposer);
            
        }).AddTo(Disposer);
    }

}
