/*
 * For each garnish entity with an animatable garnish, an enabler and a view, this listens to stage
 * changes. When the stage reaches Step4 while the garnish's first view transform is active in the
 * hierarchy, it publishes the enabler's preference as an EnablerPreferenceChangedEvent. The stage
 * subscription ends when either the system's disposer or the garnish component's disposer is
 * disposed.
 */
using System.Collections.Generic;
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using Zenject;
using UnityEngine;
using System;

public class GarnishFeedingFXAnimationSystem : SystemBehaviour
{

	private IGroup Garnishes;

    [Inject]
    private StreamSystem StreamSystem { get; set; }


    public override void Initialize (AlphaECS.IEventSystem eventSystem, AlphaECS.IPoolManager poolManager, AlphaECS.GroupFactory groupFactory)
	{
		base.Initialize (eventSystem, poolManager, groupFactory);

		Garnishes = CreateGroup (new HashSet<Type> { typeof(AnimatableGarnish), typeof(EnablerComponent), typeof(ViewComponent) });

	}

	public override void OnEnable ()
	{
		base.OnEnable ();

		Garnishes.OnAdd ().Subscribe (entity => {

			var animatableGarnish = entity.GetComponent<AnimatableGarnish> ();
			var garnishEnabler = entity.GetComponent<EnablerComponent>();
            var view = entity.GetComponent<ViewComponent>();

            // Each stage entity must carry a StageNavigationComponent, because the filter reads it
            // directly. Only the first view transform is checked for being active.
            StreamSystem.StageStream
            .Where(e => e.GetComponent<StageNavigationComponent>().CurrentStage.Value.Step == Step.Step4 && view.Transforms[0].gameObject.activeInHierarchy)
            .Subscribe(e =>
            {
                EventSystem.Publish(new EnablerPreferenceChangedEvent(garnishEnabler.Preference));
            })
            .AddTo(Disposer)
            .AddTo(animatableGarnish.Disposer);

        }).AddTo (Disposer);
	}



}
