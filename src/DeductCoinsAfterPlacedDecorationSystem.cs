/*
 * Charges the player's coins when a decoration object is placed, adds coins from collected-coin
 * events, greys out shop items that are locked or too expensive, and plays a sound and a puff
 * effect on placement. All of this is set up in OnEnable, inside the selector of a CombineLatest
 * between added coin entities and the decoration panel's stage toggle signal, so nothing is
 * subscribed until both have produced a value. The coin component captured there is the balance
 * that the charge, the credit and the greying logic all read or write. SetParticle is called only
 * from the charge path.
 */
using AlphaECS;
using AlphaECS.Unity;
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

public class DeductCoinsAfterPlacedDecorationSystem : SystemBehaviour
{
    /// <summary>
    /// Entities holding both coin and player data; their additions are the first source combined in
    /// OnEnable.
    /// </summary>
    private IGroup playerCoins;
    /// <summary>
    /// Shop entries whose desaturation is refreshed against price and level; an entity joins only
    /// with the shader, item and drag components together.
    /// </summary>
    private IGroup decorationItems;
    /// <summary>
    /// Puff effect holders searched by SetParticle: a wide one is used for Cloth objects and a
    /// narrow one for every other type.
    /// </summary>
    private IGroup decoratinParticles;
    /// <summary>
    /// Group components whose ReleasedObject stream drives the refund-and-charge logic.
    /// </summary>
    private IGroup decorationGroups;
    /// <summary>
    /// Stage toggle key whose signal gates all setup in OnEnable.
    /// </summary>
    private const string decorationPanel   = "DecorationPanel";
    /// <summary>
    /// Audio event name published after each charged placement.
    /// </summary>
    private const string decorationSuccess = "decorationBar/Positive";
    /// <summary>
    /// Scratch balance used only inside the charge handler, holding the refund-then-charge result
    /// before it is written back.
    /// </summary>
    private int amount;
    /// <summary>
    /// Seconds the puff particles stay active before the timer in SetParticle hides them again.
    /// </summary>
    private float particleDuration = 2.8f;

    [Inject] private GameDataSystem       GameData           { get; set; }
    [Inject] private StageToggleEntities  StageToggleEntities { get; set; }

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);

        // Groups must exist here, before OnEnable subscribes to their OnAdd streams and reads
        // their Entities snapshots.
        playerCoins = CreateGroup (typeof (CoinComponent), typeof (PlayerDataComponent));
        decorationItems = CreateGroup (typeof (DesaturatedShaderComponent), typeof(DecorationItemComponent), typeof (DragComponent));
        decorationGroups = CreateGroup (typeof(DecorationGroupComponent));
        decoratinParticles = CreateGroup (typeof (DecorationParticleComponent));
    }

    public override void OnEnable()
    {
        base.OnEnable ();

        var decorationPanelStageToggleSignal = StageToggleEntities.GetStageToggleAsync (decorationPanel, true);
        
        // The selector runs when a coin entity has been added and the toggle has produced a value,
        // and again on each later value from either side, setting up the subscriptions below each
        // time; its true result is discarded, and the empty Subscribe only starts the chain.
        playerCoins.OnAdd()
                   .CombineLatest(decorationPanelStageToggleSignal, (coinEntity, decorationPanel) =>
                    {
                        var coinComponent = coinEntity.GetComponent <CoinComponent>();

                        // The coins the customers pay are added to the player's.
                        EventSystem.OnEvent<CoinsCollectedEvent>()
                                   .Subscribe(e => coinComponent.Amount.Value += e.Amount)
                                   .AddTo(Disposer)
                                   .AddTo(coinComponent.Disposer);

                        // Each decoration group added gets its own charge pipeline bound to this
                        // coin component, disposed with either the system or the group.
                        decorationGroups.OnAdd()
                                        .Subscribe(entity =>
                                         {
                                             var groupComponent = entity.GetComponent <DecorationGroupComponent>();

                                             // DistinctUntilChanged drops a repeat of the same
                                             // object, and Pairwise pairs each value with the one
                                             // before, so the handler gets (previous, current) and
                                             // never the first value alone; a null release is
                                             // filtered out but still becomes the Previous of the
                                             // next pair.
                                             groupComponent.ReleasedObject.DistinctUntilChanged()
                                                           .Pairwise()
                                                           .Where (pairwise => pairwise.Current != null)
                                                           .Subscribe (pairwise =>
                                                            {
                                                                // Refund the object being replaced, then charge the
                                                                // new one. Example: balance 100, previous price 30,
                                                                // current price 50 gives 100 + 30 - 50 = 80; with no
                                                                // previous object it gives 100 - 50 = 50. The result
                                                                // is written even if negative.
                                                                amount = coinComponent.Amount.Value;

                                                                if (pairwise.Previous != null)
                                                                {
                                                                    amount += pairwise.Previous.Price;
                                                                }
                                                                amount -= pairwise.Current.Price;
                                                                // Writing the amount also passes through Amount's
                                                                // DistinctUntilChanged in the refresh stream below,
                                                                // which re-evaluates every shop item's desaturation.
                                                                coinComponent.Amount.Value = amount;
                                                                
                                                                EventSystem.Publish(new AudioEvent()
                                                                {
                                                                    EventName = decorationSuccess,
                                                                    Options    = new AudioOptions { PlayType = PlayType.Play }
                                                                });

                                                                // The puff is placed at the group's transform, not
                                                                // at the released object's.
                                                                SetParticle (pairwise.Current, groupComponent.transform);
                                                            })
                                                           .AddTo(Disposer)
                                                           .AddTo(groupComponent.Disposer);
                                         })
                                        .AddTo(Disposer);

                        // Five triggers feed one handler: a one-shot refresh after one second and
                        // a refresh on each distinct change of coins, player level or score, each
                        // taking a snapshot array of all current items; a newly added item arrives
                        // as a one-element array so only it is evaluated.
                        Observable.Timer(TimeSpan.FromSeconds (1))
                                  .Select(_ => decorationItems.Entities.ToArray())
                                  .Merge(coinComponent.Amount
                                                      .DistinctUntilChanged()
                                                      .Select (_ => decorationItems.Entities.ToArray()))
                                  .Merge(GameData.PlayerLevel
                                                 .DistinctUntilChanged()
                                                 .Select(_ => decorationItems.Entities.ToArray()))
                                  .Merge(GameData.Score
                                                 .DistinctUntilChanged()
                                                 .Select(_ => decorationItems.Entities.ToArray()))

                                  .Merge (decorationItems.OnAdd()
                                                         .Select (entity => new[] {entity}))
                                  .Subscribe(entities =>
                                   {
                                       entities.ForEachRun(entity =>
                                        {
                                            var dragComponent       = entity.GetComponent <DragComponent>();
                                            var decorationComponent = entity.GetComponent <DecorationItemComponent>();
                                            var desaturatedComponent = entity.GetComponent <DesaturatedShaderComponent>();

                                            // Full colour (0) only when the item is both unlocked
                                            // and affordable, otherwise greyed (1); both
                                            // comparisons are inclusive. Example: player level 3,
                                            // item level 2, price 40 and coins 30 gives 1; with
                                            // coins 40 it gives 0.
                                            if (GameData.PlayerLevel.Value >= decorationComponent.ItemLevel &&
                                                coinComponent.Amount.Value >= decorationComponent.Price)
                                            {
                                                desaturatedComponent.DesaturationLevel.Value = 0;
                                            }
                                            else
                                            {
                                                desaturatedComponent.DesaturationLevel.Value = 1;
                                            }
                                        });
                                   })
                                  .AddTo (Disposer)
                                  .AddTo (coinComponent.Disposer);
                        
                        return true;
                    })
                   .Subscribe()
                   .AddTo(Disposer);
    }

    /// <summary>
    /// Moves a matching puff effect to the target position, turns its particles on and turns them
    /// off again after particleDuration seconds; Cloth objects match wide effects and all other
    /// types match narrow ones.
    /// </summary>
    private void SetParticle(DecorationObjectComponent objectComponent, Transform targetTransform)
    {
        // Declared outside the loop, so after a match it stays set for the remaining iterations,
        // and the block below runs for each later entity as well, repositioning and re-arming that
        // same component.
        var targetParticleComponent = (DecorationParticleComponent) null;

        decoratinParticles.Entities.Select (p => p.GetComponent <DecorationParticleComponent>())
                     .ForEachRun (particleComponent =>
                      {
                          if (objectComponent.Type == DecorationItemType.Cloth && particleComponent.isWide)
                          {
                              targetParticleComponent = particleComponent;
                          }
                          else if (!particleComponent.isWide && objectComponent.Type != DecorationItemType.Cloth)
                          {
                              targetParticleComponent = particleComponent;
                          }

                          if (targetParticleComponent != null)
                          {
                              targetParticleComponent.transform.position = targetTransform.position;
                              foreach (var particle in targetParticleComponent.puffParticles)
                              { 
                                  particle.SetActive(true);
                              }

                              // Each activation starts its own timer, tied to both the system's
                              // and the particle component's disposers.
                              Observable.Timer(TimeSpan.FromSeconds(particleDuration))
                              .Subscribe(_ =>
                              {
                                  foreach (var particle in targetParticleComponent.puffParticles)
                                  {
                                      particle.SetActive(false);
                                  }
                              })
                              .AddTo(Disposer)
                              .AddTo(targetParticleComponent.Disposer);
                          }
                      });
    }
}
