/*
 * Animates liquid fill levels and applies liquid colours for entities with LiquidComponent,
 * Animator, ViewComponent and ColorComponent. Each entity keeps its own fill value, which is
 * tweened over three seconds toward every new non-zero Percent and written to the Animator's
 * Percent float on each update and at completion. A Percent of exactly zero stops any tween,
 * resets the value and hides the first view transform. Base colour changes are written, together
 * with the three overlay colours, through a MaterialPropertyBlock on the liquid renderer.
 */
using System;
using AlphaECS;
using AlphaECS.Unity;
using DG.Tweening;
using UniRx;
using UnityEngine;

public class LiquidSystem : AlphaECS.Unity.SystemBehaviour
{
  private IGroup LiquidEntities = null;

  private int liquidMainColorID;
  private int liquidColor1ID;
  private int liquidColor2ID;
  private int liquidColor3ID;

  private const string Percent = "Percent";

  public LiquidSystem()
  {
  }

  public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
  {
    base.Initialize(eventSystem, poolManager, groupFactory);

    this.liquidMainColorID = Shader.PropertyToID("_MainColor");
    this.liquidColor1ID = Shader.PropertyToID("_Color1");
    this.liquidColor2ID = Shader.PropertyToID("_Color2");
    this.liquidColor3ID = Shader.PropertyToID("_Color3");

    this.LiquidEntities = this.CreateGroup(new System.Collections.Generic.HashSet<Type>
    {
      typeof(LiquidComponent),
      typeof(Animator),
      typeof(ViewComponent),
      typeof(ColorComponent),
    });
  }

  public override void OnEnable()
  {
    base.OnEnable();

    // A single block is shared by all liquid entities and is filled from each renderer's current
    // block just before that renderer is updated.
    var propertyBlock = new MaterialPropertyBlock();

    this.LiquidEntities.OnAdd().Subscribe((entity) =>
    {
      var viewComponent = entity.GetComponent<ViewComponent>();
      var liquidComponent = entity.GetComponent<LiquidComponent>();
      var animator = entity.GetComponent<Animator>();
      var colorComponent = entity.GetComponent<ColorComponent>();

      Tweener tweener = null;

      // The tween works on this local value rather than reading the Animator, so each new target
      // continues from the last tweened value; for example, a change from 0.3 to 0.8 eases from
      // 0.3 over three seconds.
      var percent = 0.0F;

      liquidComponent.Percent
        .DistinctUntilChanged()
        .Subscribe((p) =>
        {
          // Only an exact zero takes this path; negative values are tweened like any other value.
          if (p == 0.0F)
          {
            if (tweener != null)
            {
              tweener.Kill();
              tweener = null;
            }

            percent = 0.0F;
            animator.SetFloat(Percent, percent);
            viewComponent.Transforms[0].gameObject.SetActive(false);
          }
          else
          {
            viewComponent.Transforms[0].gameObject.SetActive(true);

            if (tweener != null)
            {
              tweener.Kill();
            }

            tweener = DOTween.To(() => percent, (setter) => { percent = setter; }, p, 3.0F);
            tweener.OnUpdate(() =>
            {
              animator.SetFloat(Percent, percent);
            });

            tweener.OnComplete(() =>
            {
              animator.SetFloat(Percent, percent);
            });
          }
        })
        .AddTo(this.Disposer)
        .AddTo(liquidComponent.Disposer);

      colorComponent.BaseColor
        .DistinctUntilChanged()
        .Where(_ => liquidComponent.Renderer != null)
        .Subscribe((color) =>
        {
          liquidComponent.Renderer.GetPropertyBlock(propertyBlock);
          propertyBlock.SetColor(this.liquidMainColorID, color);
          propertyBlock.SetColor(this.liquidColor1ID, colorComponent.BoiledOverlayColor);
          propertyBlock.SetColor(this.liquidColor2ID, colorComponent.BurntOverlayColor);
          propertyBlock.SetColor(this.liquidColor3ID, colorComponent.FriedOverlayColor);
          liquidComponent.Renderer.SetPropertyBlock(propertyBlock);
        })
        .AddTo(this.Disposer)
        .AddTo(liquidComponent.Disposer);
    })
    .AddTo(this.Disposer);
  }
}
