/*
 * Opens and closes a decoration panel and its sliding tray through two stage toggles looked up by
 * path. Two streams pick out preference-change events that maximize or minimize the food menu.
 * Once both toggles exist, the tray's state drives a hint animation. A ready-to-order event or a
 * closing food menu opens the panel, playing a one-time smoke and tray preview on the first
 * showing, and an order or an opening food menu closes everything. A finished meal clears the
 * first-meal flag.
 */
using System;
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using UnityEngine;
using Zenject;

public class ShowDecorationPanelSystem : SystemBehaviour
{
    
    public GameObject RayWall;
    public GameObject UISmokeParticle;

    /// <summary>
    /// Taken from IsFirstMeal at enable time and cleared after the first preview, so the smoke and
    /// tray preview play at most once per enable.
    /// </summary>
    private bool isFirstPopupDecorationPanel;

    private IObservable<EnablerPreferenceChangedEvent> OnFoodMenuOpen;
    private IObservable<EnablerPreferenceChangedEvent> OnFoodMenuClose;
    const string DecorationPanel = "DecorationPanel";
    const string DecorationTray = "DecorationPanel/Tray";
    private float duration = 0.5f;

    [Inject]
    StageToggleEntities StageToggleEntities { get; set;}

    [Inject]
    GameDataSystem GameDataSystem { get; set; }

    public override void Initialize (IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory) {
        base.Initialize (eventSystem, poolManager, groupFactory);

        // Passes an event only if its non-null preference lists a FoodMenu entry with the
        // Maximizing command. The stream below is the same check for Minimizing.
        OnFoodMenuOpen = EventSystem.OnEvent<EnablerPreferenceChangedEvent>()
            .Where(e => {
                if (e.Preference.Value == null) {
                    return false;
                }
                foreach (var command in e.Preference.Value.Enablables) {
                    if (command.Type == EnablableType.FoodMenu && 
                        command.Command == AnimatorCommands.Maximizing) {
                        return true;
                    }
                }
                return false;
            });
        OnFoodMenuClose = EventSystem.OnEvent<EnablerPreferenceChangedEvent>()
            .Where(e => {
                if (e.Preference.Value == null) {
                    return false;
                }
                foreach (var command in e.Preference.Value.Enablables) {
                    if (command.Type == EnablableType.FoodMenu && 
                        command.Command == AnimatorCommands.Minimizing) {
                        return true;
                    }
                }
                return false;
            });
    }

    public override void OnEnable () {
        base.OnEnable ();

        // Both toggles are requested by path, with the tray nested under the panel, and their
        // handlers are set up only when both have arrived.
        var decorationPanelStageToggle = StageToggleEntities.GetStageToggleAsync (DecorationPanel, true);
        var decorationTrayStageToggle = StageToggleEntities.GetStageToggleAsync (DecorationTray, true);
        isFirstPopupDecorationPanel = GameDataSystem.IsFirstMeal.Value; // record and avoid game restart
        UISmokeParticle.SetActive (false);
        RayWall.SetActive(false);

        decorationPanelStageToggle.CombineLatest (decorationTrayStageToggle, (decorationPanel, panelMove) => {
            var animator = decorationPanel.GetComponent<Animator>();

            // when tray move
            panelMove.isOn.DistinctUntilChanged()
                .Subscribe(isOn => {
                    // The panel shows its hint animation only while the tray is closed.
                    animator.SetBool(AnimatorParameters.IsHinting, !isOn);
                })
                .AddTo(Disposer)
                .AddTo(decorationPanel.Disposer)
                .AddTo(panelMove.Disposer);
            
            // ON
            // not starter , so the tutorial embanking won't be triggered
            EventSystem.OnEvent<ReadyToOrderEvent>()
                .Select(_ => true)
                .Merge(OnFoodMenuClose.Select(_ => true))
                .Where(_ => !GameDataSystem.IsFirstMeal.Value &&
                            UISmokeParticle != null && 
                            RayWall != null)
                .Subscribe(useless => {
                    RayWall.SetActive(true);
                    decorationPanel.IsOn = true;
                    if (isFirstPopupDecorationPanel) {
                        UISmokeParticle.SetActive(true);

                        // Preview timing: the tray opens 2 seconds after the panel shows and
                        // closes 1.5 seconds later, so it ends 3.5 seconds after the panel opens.
                        Observable.Timer(TimeSpan.FromSeconds(2))
                            .Subscribe(unused => {
                                panelMove.IsOn = true;

                                // OFF
                                Observable.Timer(TimeSpan.FromSeconds(1.5))
                                    .Subscribe(_ => panelMove.IsOn = false)
                                    .AddTo (Disposer)
                                    .AddTo (decorationPanel.Disposer)
                                    .AddTo (panelMove.Disposer);
                            })
                            .AddTo (Disposer)
                            .AddTo (decorationPanel.Disposer)
                            .AddTo (panelMove.Disposer);

                        isFirstPopupDecorationPanel = false;
                        GameDataSystem.IsFirstMeal.Value = false;
                    }
                })
                .AddTo (Disposer);

            // OFF in any state. tip: need to reset the flag eg.is starter
            EventSystem.OnEvent<RecipeOrderedEvent>()
                .Select(_ => true)
                .Merge(OnFoodMenuOpen.Select(_ => true))
                .Where(_ => UISmokeParticle != null && RayWall != null)
                .Subscribe(unused => {
                    // The tray closes at once, and the panel follows after `duration` (0.5 s), so
                    // the tray is already closing before the panel hides.
                    panelMove.IsOn = false;
                    RayWall.SetActive(false);
                    UISmokeParticle.SetActive(false);

                    // close elegantly
                    Observable.Timer(TimeSpan.FromSeconds(duration))
                        .Subscribe(_ => decorationPanel.IsOn = false)
                        .AddTo (Disposer)
                        .AddTo (decorationPanel.Disposer);
                })
                .AddTo (Disposer);

            // clear the first meal flag once the first meal is finished
            EventSystem.OnEvent<FinishedEatingMealEvent>()
                .SelectMany(evt => evt.IsBlocked.DistinctUntilChanged().Where(isBlocked => !isBlocked).FirstOrDefault())
                .TakeWhile(_ => {
                    return GameDataSystem.IsFirstMeal.Value;
                })
                .Subscribe(_ => GameDataSystem.IsFirstMeal.Value = false)
                .AddTo (Disposer);

            // The value is discarded; it only satisfies CombineLatest's selector.
            return true;
        }).Subscribe().AddTo (Disposer);
    }
}
