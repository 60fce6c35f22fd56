/*
 * Lets the player pick one glass from several selectable proxies and applies that choice to the
 * matching dishware. Clicking an interactable, unselected proxy marks it selected. Selection plays
 * the Animator's select state and clears every other proxy's selection. It copies the proxy's
 * prefab, mesh renderer and mesh filter into each DishwareComponent with the same DishwareType,
 * then starts a three-second timer that publishes SelectedGlassesEvent. One second after any such
 * event, every proxy plays its deselect animation. The chosen proxy snaps its first view transform
 * to its parent's origin; all others hide it.
 */
using System;
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public class DishwareSelectionSystem : AlphaECS.Unity.SystemBehaviour
{
  private IGroup dishwares = null;
  private IGroup glasses = null;

  private TimeSpan WaitOneSecond = TimeSpan.FromSeconds(1);
  private TimeSpan WaitThreeSecond = TimeSpan.FromSeconds(3);

  public DishwareSelectionSystem()
  {
  }

  public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
  {
    base.Initialize(eventSystem, poolManager, groupFactory);

    this.dishwares = this.CreateGroup(new System.Collections.Generic.HashSet<Type>
    {
      typeof(DishwareComponent),
    });

    this.glasses = this.CreateGroup(new System.Collections.Generic.HashSet<Type>
    {
      typeof(DishwareProxyComponent),
      typeof(InteractableComponent),
      typeof(Animator),
    });
  }

  public override void OnEnable()
  {
    base.OnEnable();

    this.glasses.OnAdd().Subscribe((entity) =>
    {
      var viewComponent = entity.GetComponent<ViewComponent>();
      var glassesComponent = entity.GetComponent<DishwareProxyComponent>();
      var interactable = entity.GetComponent<InteractableComponent>();
      var animator = entity.GetComponent<Animator>();

      // Holds this proxy's pending three-second timer so that deselecting before it fires cancels
      // the publish.
      IDisposable disposer = null;

      glassesComponent.IsSelected
        .DistinctUntilChanged()
        .Subscribe((b) =>
        {
          if (b)
          {
            animator.Select();

            // Setting the other proxies to false runs their own subscriptions, which dispose their
            // timers and play their deselect animation; only one proxy stays selected because of
            // this loop.
            foreach (var other in this.glasses.Entities)
            {
              if (other.Equals(entity))
              {
                continue;
              }

              other.GetComponent<DishwareProxyComponent>().IsSelected.Value = false;
            }

            foreach (var dishWare in this.dishwares.Entities)
            {
              var dishwareComponent = dishWare.GetComponent<DishwareComponent>();

              if (dishwareComponent.DishwareType != glassesComponent.DishwareType)
              {
                continue;
              }

              dishwareComponent.SimpleDishwarePrefab.Value = glassesComponent.SimpleDishwarePrefab;
              dishwareComponent.MeshRenderer = glassesComponent.MeshRenderer;
              dishwareComponent.MeshFilter = glassesComponent.MeshFilter;
            }

            // The timer emits once after three seconds, and TakeWhile drops that emission if the
            // proxy is no longer selected by then.
            disposer = Observable.Timer(this.WaitThreeSecond)
              .TakeWhile(_ => glassesComponent.IsSelected.Value)
              .Subscribe((_) =>
              {
                this.EventSystem.Publish(new SelectedGlassesEvent(entity));
              })
              .AddTo(this.Disposer)
              .AddTo(glassesComponent.Disposer);
          }
          else
          {
            if (disposer != null)
            {
              disposer.Dispose();
            }

            // Deselect is skipped when the Animator has no controller assigned.
            if (animator.runtimeAnimatorController != null)
            {
              animator.Deselect();
            }
          }
        })
        .AddTo(this.Disposer)
        .AddTo(glassesComponent.Disposer);

      glassesComponent.OnPointerClickAsObservable()
        .Where(_ => !glassesComponent.IsSelected.Value && interactable.IsInteractable.Value)
        .Subscribe((_) =>
        {
          glassesComponent.IsSelected.Value = true;
        })
        .AddTo(this.Disposer)
        .AddTo(glassesComponent.Disposer);

      // Each proxy reacts to every SelectedGlassesEvent, not only its own, so all proxies respond
      // to whichever glass was chosen.
      this.EventSystem.OnEvent<SelectedGlassesEvent>().Delay(this.WaitOneSecond).Subscribe((e) =>
      {
        animator.Deselect();

        if (e.Entity == entity)
        {
          viewComponent.Transforms[0].localPosition = UnityEngine.Vector3.zero;
        }
        else
        {
          viewComponent.Transforms[0].gameObject.SetActive(false);
        }
      })
      .AddTo(this.Disposer)
      .AddTo(glassesComponent.Disposer);
    })
    .AddTo(this.Disposer);
  }
}
