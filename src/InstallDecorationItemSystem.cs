/*
 * Builds shop entries from install components and shows level stars on entries the player has not
 * yet unlocked. When an install component is added, its prefab is instantiated under it, and the
 * new item takes level, price, drag prefab, icon and price text from the install settings; even
 * levels also shift two stars to centre a pair. For each coin entity, a merged stream recomputes
 * star visibility for every item when coins, player level or score change, and for each newly
 * added item on its own.
 */
using System.Linq;
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using UnityEngine;
using Zenject;

public class InstallDecorationItemSystem : SystemBehaviour
{
    private IGroup InstallDecorationItemEntities;
    private IGroup DecorationItemEntities;
    private IGroup CoinEntities;

    [Inject] private GameDataSystem GameData { get; set; }

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);

        InstallDecorationItemEntities = CreateGroup(typeof (InstallDecorationItemComponent));
        DecorationItemEntities = CreateGroup(typeof (DecorationItemComponent));
        CoinEntities = CreateGroup (typeof (CoinComponent), typeof (PlayerDataComponent));
    }

    public override void OnEnable()
    {
        base.OnEnable();

        InstallDecorationItemEntities.OnAdd()
                                     .Subscribe(entity =>
                                      {
                                          var installDecorationItemComponent = entity.GetComponent <InstallDecorationItemComponent>();
                                          // The new item is parented to the install component's
                                          // transform; the values copied below replace the
                                          // installed prefab's own values for these fields.
                                          var decorationItem = PrefabFactory.Instantiate(installDecorationItemComponent.InstallPrefab, installDecorationItemComponent.transform, true);

                                          var decorationItemComponent = decorationItem.GetComponent <DecorationItemComponent>();
                                          decorationItemComponent.ItemLevel = installDecorationItemComponent.ItemLevel;
                                          decorationItemComponent.Price = installDecorationItemComponent.Price;
                                          decorationItemComponent.ItemPrefab = installDecorationItemComponent.ItemPrefab;
                                          decorationItemComponent.ItemIcon.sprite = installDecorationItemComponent.IconSprite;
                                          // The price label is derived from the copied Price, so
                                          // it must come after that assignment.
                                          decorationItemComponent.CoinPrice.text = decorationItemComponent.Price.AsString();

                                          // For even levels, including 0, stars 0 and 1 move to
                                          // the midpoints of 0–1 and 1–2, centring two stars where
                                          // three would sit. Example: local x of -1, 0 and 1 puts
                                          // them at -0.5 and 0.5, with star 2 left at 1. Stars
                                          // needs at least three entries.
                                          if (decorationItemComponent.ItemLevel%2 == 0)
                                          {
                                              var midPosition1 = 0.5f * (decorationItemComponent.Stars[0].transform.localPosition
                                                                         + decorationItemComponent.Stars[1].transform.localPosition);
                                              var midPosition2 = 0.5f * (decorationItemComponent.Stars[1].transform.localPosition 
                                                                         + decorationItemComponent.Stars[2].transform.localPosition);
                                              decorationItemComponent.Stars[0].transform.localPosition = midPosition1;
                                              decorationItemComponent.Stars[1].transform.localPosition = midPosition2;
                                          }

                                      })
                                     .AddTo(Disposer);

        // Coin amount and score only trigger a refresh here; the star rule below reads neither.
        this.CoinEntities.OnAdd().Subscribe(entity =>
            {
                var coinComponent = entity.GetComponent <CoinComponent>();

                // A change yields a snapshot of all items; an added item comes through as a
                // one-element array.
                Observable.Merge(
                    Observable.Merge(
                        Observable.Merge(
                            coinComponent.Amount.DistinctUntilChanged().Select(_ => this.DecorationItemEntities.Entities.ToArray()),
                            GameData.PlayerLevel.DistinctUntilChanged().Select(_ => this.DecorationItemEntities.Entities.ToArray())),
                        GameData.Score.DistinctUntilChanged().Select(_ => this.DecorationItemEntities.Entities.ToArray())),
                        DecorationItemEntities.OnAdd().Select(e => new []{ e }))
                    .Subscribe(entities =>
                    {
                        entities.ForEachRun(e =>
                        {
                            var decorationItemComponent = e.GetComponent <DecorationItemComponent>();

                            // Unlocked items and level-0 items show no stars; otherwise the stars
                            // show the required level: level 1 lights the middle star, level 2 the
                            // first two (centred by the shift above), and any higher level all of
                            // them. Example: player level 1 and item level 2 turns on stars 0 and
                            // 1.
                            if (decorationItemComponent.ItemLevel == 0 || GameData.PlayerLevel.Value >= decorationItemComponent.ItemLevel)
                            {
                                foreach (var star in decorationItemComponent.Stars)
                                {
                                    star.SetActive(false);
                                }
                            }
                            else if (decorationItemComponent.ItemLevel == 1)
                            {
                                decorationItemComponent.Stars[0].SetActive(false);
                                decorationItemComponent.Stars[1].SetActive(true);
                                decorationItemComponent.Stars[2].SetActive(false);
                            }
                            else if (decorationItemComponent.ItemLevel == 2)
                            {
                                decorationItemComponent.Stars[0].SetActive(true);
                                decorationItemComponent.Stars[1].SetActive(true);
                                decorationItemComponent.Stars[2].SetActive(false);
                            }
                            else
                            {
                                foreach (var star in decorationItemComponent.Stars)
                                {
                                    star.SetActive(true);
                                }
                            }
                        });
                    })
                    .AddTo(Disposer)
                    .AddTo(coinComponent.Disposer);
            })
            .AddTo(Disposer);
    }

}
