/*
 * Copies the colour of fruit-loops condiments onto whatever they are dragged to. When a condiment
 * entity with a MeshRenderer and a DragComponent joins the group and its ContainerType is
 * FruitLoops, the _Color of its material is read. Each new non-null drag target then gets that
 * colour set on the material of its first child MeshRenderer.
 */
using System;
using System.Linq;
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using UnityEngine;

public class FruitLoopsSystem : AlphaECS.Unity.SystemBehaviour
{
  public Color[] Colors;

  private IGroup CondimentEntities = null;

  private int ColorId = 0;

  public FruitLoopsSystem()
  {
  }

  public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
  {
    base.Initialize(eventSystem, poolManager, groupFactory);

    this.CondimentEntities = this.CreateGroup(new System.Collections.Generic.HashSet<Type>
    {
      typeof(CondimentComponent),
      typeof(MeshRenderer),
      typeof(DragComponent),
    });

    this.ColorId = Shader.PropertyToID("_Color");
  }

  public override void OnEnable()
  {
    base.OnEnable();

    this.CondimentEntities.OnAdd().Subscribe((entity) =>
    {
      var condimentComponent = entity.GetComponent<CondimentComponent>();
      var dragComponent = entity.GetComponent<DragComponent>();
      var meshRenderer = entity.GetComponent<MeshRenderer>();

      if (condimentComponent.ContainerType == ContainerType.FruitLoops)
      {
        // This is read once when the entity joins, so later changes to the condiment's own colour
        // are not passed on.
        var color = meshRenderer.material.GetColor(this.ColorId);

        dragComponent.Target
          .DistinctUntilChanged()
          .Where((go) => go != null)
          .Subscribe((go) =>
          {
            go.GetComponentInChildren<MeshRenderer>().material.SetColor(this.ColorId, color);
          })
          .AddTo(this.Disposer)
          .AddTo(dragComponent.Disposer);
      }
    })
    .AddTo(this.Disposer);
  }
}
