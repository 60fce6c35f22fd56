/*
 * Warms heatable deformable sauces from stove heat: each sauce entity listens for stove entities
 * being added, and each positive change in a stove's heat raises that sauce's CookedPercent.
 */
using System;
using System.Collections.Generic;
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using UnityEngine;

public class HeatSauceSystem : AlphaECS.Unity.SystemBehaviour
{
	private IGroup StoveEntities;
	private IGroup DeformableSauceEntities;

	public override void Initialize(AlphaECS.IEventSystem eventSystem, AlphaECS.IPoolManager poolManager, AlphaECS.GroupFactory groupFactory)
	{
		base.Initialize(eventSystem, poolManager, groupFactory);

		StoveEntities = CreateGroup(new HashSet<Type> {typeof(StoveComponent)});
		
		DeformableSauceEntities = CreateGroup(new HashSet<Type> {typeof(DeformableSauceComponent), typeof(HeatableComponent)});
	}

	public override void OnEnable()
	{
		base.OnEnable();
		
		DeformableSauceEntities.OnAdd().Subscribe(entity =>
		{
			var heatableComponent = entity.GetComponent<HeatableComponent>();
			
			StoveEntities.OnAdd().Subscribe(e =>
			{
				var stoveComponent = e.GetComponent<StoveComponent>();
				stoveComponent.stoveHeat.DistinctUntilChanged().Where( val=> val > 0).Subscribe(val=>
				{
					// Each distinct positive heat value adds one hundredth of itself, clamped to
					// 0–1. Heat 5 adds 0.05, and from 0.98 the result stops at 1. A steady heat
					// adds once, and a change from 5 to 3 adds 0.03.
					heatableComponent.CookedPercent.Value = Mathf.Clamp01(heatableComponent.CookedPercent.Value + 0.01f * val);
				}).AddTo(this.Disposer).AddTo(heatableComponent.Disposer).AddTo(stoveComponent.Disposer);
				
			}).AddTo(this.Disposer).AddTo(heatableComponent.Disposer);
			
		}).AddTo(this.Disposer);
	}
}
