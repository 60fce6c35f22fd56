/*
 * Publishes cleaning sound events from drag input on dirty plates and sponges. Each plate added to
 * the injected dirty-plate group plays a pick sound when a drag on it begins, and a plate leaving
 * that group plays the plate-apply sound. Each sponge repeats an apply sound while dragged and
 * stops it once dragging pauses.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UniRx;
using UniRx.Triggers;
using AlphaECS;
using AlphaECS.Unity;
using Zenject;

public class CleaningAudioSystem : SystemBehaviour 
{
    [Inject]
    DirtyDishware DirtyPlates;

    IGroup sponges;

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);
        // Sponges are entities with both a sponge and a view component; the view's first transform
        // is the drag target.
        sponges = CreateGroup(typeof(SpongeComponent), typeof(ViewComponent));
    }

    public override void OnEnable()
    {
        base.OnEnable();
        DirtyPlates.OnAdd()
        .Subscribe(dp => 
        {  
            var plate = dp.GetComponent<SimpleDishwareComponent>();

            // Play pick plate audio
            plate.OnBeginDragAsObservable()
            .Subscribe(opd => 
            {
                EventSystem.Publish(new AudioEvent
                {
                    EventName = "cleaning/pick/plate",
                    Options = new AudioOptions
                    {
                        PlayType = PlayType.Play
                    }
                });
            })
            .AddTo(Disposer)
            .AddTo(plate.Disposer); 
        })
        .AddTo(Disposer);

        DirtyPlates.OnRemove()
        .Subscribe(_ => 
        {
            EventSystem.Publish(new AudioEvent
            {
                EventName = "cleaning/apply/plate",
                Options = new AudioOptions
                {
                    PlayType = PlayType.Play
                }
            });
        }).AddTo(Disposer);

        sponges.OnAdd()
        .Subscribe(s => 
        {
            var view = s.GetComponent<ViewComponent>();
            // Two subscriptions share this transform's drag stream: ThrottleFirst lets a play
            // through at most once per second, and Throttle publishes a stop after a 0.5 s pause.
            var sponge = view.Transforms[0];

            // On sponge dragging
            sponge.OnDragAsObservable()
            .ThrottleFirst(TimeSpan.FromSeconds(1))
            .Subscribe(_ => EventSystem.Publish(new AudioEvent
            {
                EventName = "cleaning/apply/sponge",
                Options = new AudioOptions
                {
                    PlayType = PlayType.Play
                }
            }))
            .AddTo(Disposer)
            .AddTo(view.Disposer);

            // On sponge no longer dragging
            sponge.OnDragAsObservable()
            .Throttle(TimeSpan.FromSeconds(0.5))
            .Subscribe(e => 
            {
                // Example: drags at 0, 0.3, 0.9 and 1.2 s play the sound at 0 and 1.2 s, and this
                // stop is published at about 1.7 s.
                EventSystem.Publish(new AudioEvent
                {
                    EventName = "cleaning/apply/sponge",
                    Options = new AudioOptions
                    {
                        PlayType = PlayType.Stop
                    }
                });                
            })
            .AddTo(Disposer);
        })
        .AddTo(Disposer);
    }

    public override void OnDisable()
    {
        base.OnDisable();
    }
}
