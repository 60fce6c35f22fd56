/*
 * Keeps cream entities in step with their fill level. When an entity with CreamComponent, Animator
 * and BoxCollider joins the group, its height is pinned each frame to its Liquid's top if it has
 * one. Each change of Percent either hides the entity and disables its collider, for zero or
 * below, or shows it and eases the Animator's Percent float to the new value over 1.5 seconds. The
 * collider is enabled again only once that tween completes.
 */
using AlphaECS;
using AlphaECS.Unity;
using DG.Tweening;
using UniRx;
using UnityEngine;

public class CreamSystem : AlphaECS.Unity.SystemBehaviour
{
  private IGroup CreamEntities = null;

  private const string Percent = "Percent";

  public CreamSystem()
  {
  }

  public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
  {
    base.Initialize(eventSystem, poolManager, groupFactory);

    this.CreamEntities = this.CreateGroup(new System.Collections.Generic.HashSet<System.Type>
    {
      typeof(CreamComponent),
      typeof(Animator),
      typeof(BoxCollider),
    });
  }

  public override void OnEnable()
  {
    base.OnEnable();

    this.CreamEntities.OnAdd().Subscribe((entity) =>
    {
      var creamComponent = entity.GetComponent<CreamComponent>();
      var boxCollider = entity.GetComponent<BoxCollider>();
      var animator = entity.GetComponent<Animator>();

      // Shared by all Percent emissions of this entity, so a new target kills the tween still
      // running toward the previous one.
      Tweener tweener = null;

      if (creamComponent.Liquid != null)
      {
        var mesh = new Mesh();
        var skinnedMeshRenderer = creamComponent.Liquid.GetComponentInChildren<SkinnedMeshRenderer>(true);

        Observable.EveryUpdate()
          .Subscribe((_) =>
          {
            // Only y follows Liquid.Top; x and z keep the cream's own values.
            creamComponent.transform.position = new Vector3(creamComponent.transform.position.x, creamComponent.Liquid.Top.position.y, creamComponent.transform.position.z);
          })
          .AddTo(this.Disposer)
          .AddTo(creamComponent.Disposer)
          .AddTo(creamComponent.Liquid.Disposer);
      }

      creamComponent.Percent
        .DistinctUntilChanged()
        .Subscribe((p) =>
        {
          if (p <= 0)
          {
            creamComponent.gameObject.SetActive(false);
            boxCollider.enabled = false;
          }
          else
          {
            if (!creamComponent.gameObject.activeSelf)
            {
              creamComponent.gameObject.SetActive(true);
            }

            if (tweener != null)
            {
              tweener.Kill();
            }

            // The tween starts from the Animator's current value, so a change from 0.2 to 0.6
            // eases up from 0.2 rather than from zero.
            tweener = DOTween.To(() => { return animator.GetFloat(Percent); }, (setter) => { animator.SetFloat(Percent, setter); }, p, 1.5F);
            tweener.SetEase(Ease.OutQuad);
            tweener.OnComplete(() =>
            {
              boxCollider.enabled = true;
            });
          }
        })
        .AddTo(this.Disposer)
        .AddTo(creamComponent.Disposer);
    })
    .AddTo(this.Disposer);
  }
}
