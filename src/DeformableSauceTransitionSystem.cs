/*
 * Moves sauce meshes onto a target and toggles shader clipping when the recipe reaches that
 * target's stage. Each added target entity subscribes to the progression stream. On an event that
 * matches it, every sauce entity without a condiment is reparented onto the target, takes its pose
 * and state, and either gets a watcher that feeds the clip values or has clipping turned off.
 * ClipWatchers carries each sauce's current watcher from one target to the next.
 */
using System;
using System.Collections.Generic;
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using UnityEngine;
using Zenject;

public class DeformableSauceTransitionSystem : SystemBehaviour
{
	private IGroup DeformableSauceTargets;
	private IGroup DeformableSauceEntities;
	private const string Clip = "_Clip2";
	private const string Position = "_Position2";
	private const string RadiusStr = "_Radius2";
	// The clip watcher of each sauce, ended when a later target takes the sauce.
	private Dictionary<DeformableSauceComponent, IDisposable> ClipWatchers = new Dictionary<DeformableSauceComponent, IDisposable>();
	[Inject] StreamSystem StreamSystem { get; set; }

	public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
	{
		base.Initialize(eventSystem, poolManager, groupFactory);

		DeformableSauceTargets = CreateGroup(new HashSet<Type>
		{
			typeof(DeformableSauceTarget),
			typeof(StageTagComponent),
			typeof(RecipeTagComponent),
		});

		DeformableSauceEntities = CreateGroup(new HashSet<Type>
		{
			typeof(DeformableSauceComponent),
			typeof(ViewComponent),
			typeof(MeshRenderer),
		});
	}

	public override void OnEnable()
	{
		base.OnEnable();

		DeformableSauceTargets.OnAdd()
			.Subscribe(entity =>
			{
				DeformableSauceTarget target = entity.GetComponent<DeformableSauceTarget>();
				StageTagComponent stageTagComponent = entity.GetComponent<StageTagComponent>();
				RecipeTagComponent recipeTagComponent = entity.GetComponent<RecipeTagComponent>();

				// The subscription is tied to both the system and the target, so it ends when
				// either is disposed.
				StreamSystem.ProgressionStream.Subscribe(evt =>
				{
					// Step and Stage on the tag are collections, so one target can match several
					// steps and stages.
					if (evt.CameraState == CameraState.Idle
					    && evt.RecipeName == recipeTagComponent.RecipeName
					    && stageTagComponent.State.Step.Contains(evt.State.Step)
					    && stageTagComponent.State.Stage.Contains(evt.State.Stage))
					{
						foreach (IEntity deformableSauceEntity in DeformableSauceEntities.Entities)
						{
							if (deformableSauceEntity.HasComponent<CondimentComponent>()) continue;
							DeformableSauceComponent deformableSauceComponent = deformableSauceEntity.GetComponent<DeformableSauceComponent>();
							MeshRenderer meshRenderer = deformableSauceEntity.GetComponent<MeshRenderer>();
							ViewComponent viewComponent = deformableSauceEntity.GetComponent<ViewComponent>();

							// A fresh block is made per sauce per event and is captured by the
							// watcher below; each write reads the renderer's block first so other
							// properties are kept.
							MaterialPropertyBlock propertyBlock = new MaterialPropertyBlock();
							Vector3 position = Vector3.zero;
							// The sauce's earlier clip watcher, if any, is ended before the new
							// target sets the clip.
							IDisposable subAffectCenter = null;
							if (ClipWatchers.TryGetValue(deformableSauceComponent, out subAffectCenter)) subAffectCenter.Dispose();

							// Passing false keeps the local values, so the pose below is relative
							// to the target.
							viewComponent.Transforms[0].SetParent(target.Target, false);
							viewComponent.Transforms[0].localPosition = target.LocalPosition;
							viewComponent.Transforms[0].localScale = target.LocalScale;
							deformableSauceComponent.State.Value = target.State;

							if (target.Clip)
							{
								// The watcher fires on each change of world position and ends with
								// the system, the target or the sauce.
								ClipWatchers[deformableSauceComponent] = subAffectCenter = viewComponent.Transforms[0]
									.ObserveEveryValueChanged(t => t.position)
									.Subscribe(pos =>
									{
										meshRenderer.GetPropertyBlock(propertyBlock);
										// The clip centre sits one radius above the offset
										// position, e.g. pos (0,1,0), Offset (0,0,0.5), Radius 0.2
										// gives (0,1.2,0.5).
										position = pos + target.Offset + target.Radius * Vector3.up;
										propertyBlock.SetFloat(Clip, 1f);
										propertyBlock.SetFloat(RadiusStr, target.Radius);
										propertyBlock.SetVector(Position, position);
										meshRenderer.SetPropertyBlock(propertyBlock);
									})
									.AddTo(Disposer)
									.AddTo(target.Disposer)
									.AddTo(deformableSauceComponent.Disposer);
							}
							else
							{
								subAffectCenter?.Dispose();
								subAffectCenter = null;
								// Only the clip flag is reset; earlier radius and position values
								// stay in the block.
								meshRenderer.GetPropertyBlock(propertyBlock);
								propertyBlock.SetFloat(Clip, 0f);
								meshRenderer.SetPropertyBlock(propertyBlock);
							}
						}
					}
				}).AddTo(Disposer).AddTo(target.Disposer);
			}).AddTo(Disposer);
	}
}
