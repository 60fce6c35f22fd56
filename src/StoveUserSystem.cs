/*
 * Keeps the stove's tool selector toggles, the chosen heater and each heater's position and heat
 * source in step with each other. Camera target changes clear every toggle at Home, or turn on the
 * Fry selector in Step2 when no heater is in use. Turning one toggle on turns the others off. Once
 * a frame's toggle changes settle, the selector that is on picks a heater that supports its heat
 * type. Setting CurrentHeater then moves that heater to the stove's cooker anchor, sends the
 * others to StoveOrigin and sets the fire particles' collision plane.
 */
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using Zenject;
using UnityEngine.EventSystems;
using Fabric;

public class StoveUserSystem : AlphaECS.Unity.SystemBehaviour
{
	public StoveUserComponent StoveUser;
	IGroup toolSelectors;
	public MovableTargetComponent StoveOrigin;
	[Inject] StreamSystem StreamSystem { get; set; }
	[Inject] StageNavigationEntities StageNavigators { get; set; }
	[Inject] StoveHeaters StoveHeaters { get; set; }
	public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
	{
		base.Initialize(eventSystem, poolManager, groupFactory);
		this.toolSelectors = CreateGroup(new HashSet<Type>()
		{
			typeof (SwitchPanComponent), typeof(DragComponent), typeof(StageToggle)
		});
	}


	public override void OnEnable()
	{
		base.OnEnable();
		this.StreamSystem.CameraTargetStream
		.DistinctUntilChanged()
		.Subscribe(cameraTarget =>
		{
			if (cameraTarget.Type == CameraTargetTag.Home)
			{
				toolSelectors.Entities.ForEachRun(entity =>
				{
					var toggle = entity.GetComponent<StageToggle>();
					toggle.isOn.Value = false;
				});
			}
            else if (cameraTarget.Type == CameraTargetTag.Stove && StoveUser.CurrentHeater.Value == null)
            {
                // Auto-selects the Fry tool only in Step2; elsewhere the stove is left with no
                // heater.
                if (StageNavigators.CurrentStepStage.Value.Step == Step.Step2)
                {
                    var interfaceEntity = toolSelectors.Entities.Where(e => e.GetComponent<SwitchPanComponent>().HeatType == HeatType.Fry).FirstOrDefault();
                    var toggle = interfaceEntity.GetComponent<StageToggle>();
                    toggle.isOn.Value = true;
                }
            }
		})
		.AddTo(Disposer);

		// Merges the isOn streams of every selector and batches them for one frame. The
		// exclusive-toggle cascade (one on, the rest off) is then handled once, against the final
		// toggle states.
		this.toolSelectors
		.OnAdd()
		.SelectMany(entity => entity.GetComponent<StageToggle>().isOn)
		.BatchFrame(1, FrameCountType.Update)
		.Subscribe(_ =>
		{
			// Exclusivity leaves at most one toggle on; this picks it, or null when all are off.
			var target = toolSelectors.Entities.Where(e => e.GetComponent<StageToggle>().isOn.Value).FirstOrDefault();
			if (target != null)
			{
				var toolSelector = target.GetComponent<SwitchPanComponent>();
				var heater = StoveUser.CurrentHeater.Value;

				if (heater != null )
				{
					// Keeps the current heater when it supports the new heat type and only
					// switches that heater's type; otherwise it looks for another heater.
					if(heater.SupportedHeatTypes.Contains(toolSelector.HeatType)){
						heater.HeatType.Value = toolSelector.HeatType;
					}else{
						heater = GetHeater(toolSelector);
					}
				}
				else
				{
					heater = GetHeater(toolSelector);
				}

				// Force-notify so listeners re-run even when the same heater or heat type is
				// chosen again; with no heater for the tool, none stays on the stove.
				if (heater != null)
				{
					heater.HeatType.SetValueAndForceNotify(toolSelector.HeatType);
				}
				StoveUser.CurrentHeater.SetValueAndForceNotify(heater);

				this.EventSystem.Publish(new CookerUnitChangedEvent(toolSelector.HeatType));
			}
			else
			{
				// With every toggle off, no heater stays on the stove and the event reports
				// HeatType.None.
				StoveUser.CurrentHeater.Value = null;
                this.EventSystem.Publish(new CookerUnitChangedEvent(HeatType.None));
            }
		})
		.AddTo(Disposer);

		this.toolSelectors.OnAdd().Subscribe(cookerEntity =>
		{
			var toolSelector = cookerEntity.GetComponent<SwitchPanComponent>();
			var dragComponent = cookerEntity.GetComponent<DragComponent>();
			var toggle = cookerEntity.GetComponent<StageToggle>();
			// Selection comes from a click that is not part of a drag, or from a drag ending.
			// Skip(1) drops the first non-dragging value, so only later drag ends count.
			toolSelector.OnPointerClickAsObservable()
				.Where(e => !e.dragging)
				.Select(_ => true)
				.Merge(dragComponent.Dragging.DistinctUntilChanged().Where(b => !b).Skip(1).Select(_ => true))
				.Subscribe(_ =>
				{
                    toggle.isOn.Value = true;
				})
				.AddTo(Disposer)
				.AddTo(toolSelector.Disposer);

			toggle.isOn
				  .Where(isOn => isOn)
				  .Subscribe(isOn =>
				  {
					  // Turning one toggle on sets every other toggle off, by reference
					  // comparison.
					  toolSelectors.Entities.ForEachRun(entity =>
					  {
						  var selectorToggle = entity.GetComponent<StageToggle>();
						  selectorToggle.isOn.Value = selectorToggle == toggle;
					  });
				  })
				  .AddTo(Disposer)
				  .AddTo(toggle.Disposer);
		})
		.AddTo(Disposer);

		// The fire's particle collision modules, whose plane slot 0 is pointed at the active
		// heater's FirePlane.
		var fireParicleCollisions = StoveUser.Stove.GetComponent<StoveComponent>().Fire
							 .GetComponentsInChildren<ParticleSystem>()
							 .Select(p => p.collision);

		// StartWith applies the current heater's layout as soon as the system is enabled.
		this.StoveUser.CurrentHeater
		.StartWith(StoveUser.CurrentHeater.Value)
		.Subscribe(currentHeater =>
		{
			foreach (var heater in StoveUser.Heaters)
			{
				var movable = heater.GetComponent<MovableComponent>();
				if (heater != currentHeater)
				{
					// Heaters that are not chosen lose their heat source and are sent back to
					// StoveOrigin.
					heater.HeatSource.Value = null;
					movable.MovableTarget.Value = StoveOrigin;
				}
				else
				{
					heater.HeatSource.Value = StoveUser.Stove;
					movable.MovableTarget.Value = StoveUser.Stove.GetComponent<StoveComponent>().CookerAnchor;
				}
			}

			if (currentHeater == null)
			{
				// With no heater in use, fire particles have no collision plane.
				fireParicleCollisions.ForEachRun(c => c.SetPlane(0, null));
			}
			else
			{
				fireParicleCollisions.ForEachRun(c => c.SetPlane(0, currentHeater.FirePlane));
			}
		})
		.AddTo(Disposer)
		.AddTo(StoveUser.Disposer);
	}

	public override void OnDisable()
	{
		base.OnDisable();
        // Turns every selector off when the system is disabled.
        toolSelectors.Entities.ForEachRun(entity =>
        {
            var toggle = entity.GetComponent<StageToggle>();
            toggle.isOn.Value = false;
        });
	}

	/// <summary>
	/// Returns the first heater in StoveUser.Heaters whose HeaterComponent supports the selector's
	/// heat type, or null when none does.
	/// </summary>
	private HeaterComponent GetHeater(SwitchPanComponent toolSelector)
	{
		return StoveUser.Heaters.Where(t => {
			var heater = t.GetComponent<HeaterComponent>();
			return heater != null && heater.SupportedHeatTypes.Contains(toolSelector.HeatType);
		}).Select(x => x.GetComponent<HeaterComponent>()).FirstOrDefault();
	}
}
