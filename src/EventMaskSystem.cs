/*
 * Sets the PhysicsRaycaster event mask of the first camera entity from the current recipe, stage
 * and camera target. Every event-mask entity is recorded. Entities without a recipe tag go into
 * GeneralEventMasks. Recipe-tagged entities are re-added to RecipesEventMasks on each
 * StageNavigationEvent when their recipe and stage match. One frame after the event, the first
 * mask naming the event's camera tag is applied, trying recipe masks first, then general ones,
 * then the camera's original mask.
 */
using System.Collections.Generic;
using System.Linq;
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

public class EventMaskSystem : SystemBehaviour {

    IGroup Cameras;
    IGroup EventMaskEntities;

    List<EventMaskComponent> GeneralEventMasks = new List<EventMaskComponent>();
    /// <summary>
    /// Rebuilt on every stage navigation event. Only the handler of the entity with id 0 clears it.
    /// </summary>
    List<EventMaskComponent> RecipesEventMasks = new List<EventMaskComponent>();

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory) {
        base.Initialize(eventSystem, poolManager, groupFactory);

    }

    public override void OnEnable() {
        base.OnEnable();
        EventMaskEntities = CreateGroup(typeof(EventMaskComponent));
        Cameras = CreateGroup(typeof(PhysicsRaycaster), typeof(CameraComponent));

        // Only the first camera entity with both components is handled. Its mask at this moment is
        // kept as the fallback.
        Cameras.OnAdd().First().Subscribe((cameraEntity) => {
            var cameraComponent = cameraEntity.GetComponent<CameraComponent>();
            var physicsRaycaster = cameraEntity.GetComponent<PhysicsRaycaster>();
            var defaultEventMask = physicsRaycaster.eventMask;

            // Counter shared by all event-mask entities. It gives each added entity an id in order
            // of addition, starting at 0.
            var identifier = 0;
            EventMaskEntities.OnAdd().Subscribe((entity) => {

                if (!entity.HasComponent<RecipeTagComponent>()) {
                    GeneralEventMasks.Add(entity.GetComponent<EventMaskComponent>());
                }

                int id = identifier;
                identifier++;

                // When the recipe changes (including recipes with no stage specificity, refresh recipe masks
                EventSystem.OnEvent<StageNavigationEvent>().Subscribe((e) => {

                    // The entity with id 0 subscribed first. Subscribers are notified in
                    // subscription order, so this clear runs before the other entities' handlers
                    // add to the list for the same event.
                    if (id == 0) {
                        RecipesEventMasks.Clear();
                    }

                    // for stage-specific event masks, if the stage isn't right, don't add it
                    if (entity.HasComponent<RecipeTagComponent>())
                    {
                        var recipeTagComponent = entity.GetComponent<RecipeTagComponent>();
                        if (e.RecipeName == recipeTagComponent.RecipeName) {
                            if (entity.HasComponent<StageTagComponent>()) {
                                var stageComponent = entity.GetComponent<StageTagComponent>();

                                // The tag's State must contain both the event's step and its
                                // stage. A recipe-tagged entity without a stage tag matches every
                                // stage of its recipe.
                                if (stageComponent.State.Step.Contains(e.State.Step) && stageComponent.State.Stage.Contains(e.State.Stage)) {
                                    RecipesEventMasks.Add(entity.GetComponent<EventMaskComponent>());
                                }
                            } else {
                                RecipesEventMasks.Add(entity.GetComponent<EventMaskComponent>());
                            }
                        }
                    }

                }).AddTo(Disposer).AddTo(cameraComponent.Disposer);

                // Delay to the frame when stage nav event triggers; with no mask matching, the
                // default mask comes back.
                EventSystem.OnEvent<StageNavigationEvent>()
                    .DelayFrame(1).Subscribe((e) => {

                        // Runs one frame later, after every per-entity handler has rebuilt
                        // RecipesEventMasks for this event. Each entity adds its own copy of this
                        // subscription, and all copies compute the same mask. When several masks
                        // name the target, the first in list order wins.
                        var recipeMasks = RecipesEventMasks.SelectMany((rem) => rem.Masks).Where(mask => mask.TargetName.Equals(e.CameraTargetTag)).ToArray();

                        if (recipeMasks.Length > 0) {
                            physicsRaycaster.eventMask = recipeMasks[0].LayerMask;
                        } else {
                            var generalMasks = GeneralEventMasks.SelectMany((rem) => rem.Masks).Where(mask => mask.TargetName.Equals(e.CameraTargetTag)).ToArray();

                            if (generalMasks.Length > 0) {
                                physicsRaycaster.eventMask = generalMasks[0].LayerMask;
                            } else {
                                physicsRaycaster.eventMask = defaultEventMask;
                            }
                        }
                    }).AddTo(Disposer).AddTo(cameraComponent.Disposer);
            }).AddTo(Disposer).AddTo(cameraComponent.Disposer);
        }).AddTo(Disposer);

    }
}
