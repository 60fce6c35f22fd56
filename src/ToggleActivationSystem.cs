/*
 * Shows or hides each stage toggle's target transform as the toggle's isOn changes, with an
 * optional delay taken from its ActivatableComponent. Each entity gets its own watch when it joins
 * the group, and its subscriptions end with either the system or the entity's view.
 */
using System.Collections.Generic;
using AlphaECS;
using AlphaECS.Unity;
using UnityEngine;
using UniRx;
using Zenject;
using UniRx.Diagnostics;
using System;
using System.Linq;

public class ToggleActivationSystem : SystemBehaviour
{
  private IGroup activatableToggles;

  public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
  {
    base.Initialize(eventSystem, poolManager, groupFactory);

    activatableToggles = CreateGroup(new HashSet<Type>
    {
      typeof(ActivatableComponent),
      typeof(ViewComponent),
      typeof(StageToggle)
    });
  }

  public override void OnEnable()
  {
    base.OnEnable();

    activatableToggles.OnAdd()
      .Subscribe(entity =>
      {
        var viewComponent = entity.GetComponent<ViewComponent>();
        var activatable = entity.GetComponent<ActivatableComponent>();
        var targetTransform = viewComponent.Transforms[0];
        var toggle = entity.GetComponent<StageToggle>();
        // Starts as an empty disposable, so the first change has nothing to cancel.
        IDisposable pending = Disposable.Empty;

        // Turn on/off the target transform depending on its toggle's activation.
        toggle.isOn
          .DistinctUntilChanged()
          .Where(_ => !(viewComponent is null) && targetTransform != null)
          .Subscribe(b =>
          {
            // A flip cancels the delayed change still pending from the flip before.
            pending.Dispose();

            // Because && binds before ||, a delay applies only for the direction being switched
            // to. Example: with EnableDelay 0.5 and DisableDelay 0, switching on waits half a
            // second, and switching off within that time cancels it and hides at once.
            if (b && activatable.EnableDelay > 0f || !b && activatable.DisableDelay > 0f)
            {
              var delay = !b ? activatable.DisableDelay : activatable.EnableDelay;

              pending = Observable.Timer(TimeSpan.FromSeconds(delay))
                .Subscribe(_ =>
                {
                  targetTransform.gameObject.SetActive(b);
                }).AddTo(Disposer)
                .AddTo(viewComponent.Disposer);
            }
            else
            {
              targetTransform.gameObject.SetActive(b);
            }
          })
          .AddTo(Disposer)
          .AddTo(viewComponent.Disposer);

        // A toggle whose GameObject is inactive is switched on for one frame and then off again,
        // so it ends inactive but has had a frame in which Unity can run callbacks it holds back
        // for inactive objects.
        Observable.NextFrame()
          .Subscribe(_ =>
          {
            if (!toggle.gameObject.activeSelf)
            {
              toggle.gameObject.SetActive(true);
              Observable.NextFrame().Subscribe(__ =>
              {
                toggle.gameObject.SetActive(false);
              })
              .AddTo(Disposer)
              .AddTo(toggle.Disposer);
            }
          })
          .AddTo(Disposer)
          .AddTo(toggle.Disposer);

      }).AddTo(Disposer);
  }
}
