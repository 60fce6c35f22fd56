/*
 * Loads and unloads the additive scene sets a recipe needs. When RecipeStartedAndFaded emits a
 * non-null value, a LoadSceneEvent is published for each scene in the six MultiSceneSetup fields.
 * On devices at Medium performance or lower, completing or restarting a recipe publishes
 * UnloadSceneEvent for them, keeping the first core scene. After FinishedEatingMealEvent, the
 * system waits for a finished CleaningEvent and then for the camera to idle at the table before
 * unloading all of them. OnDisable also unloads everything.
 */
using AlphaECS;
using AlphaECS.Unity;
using System;
using UniRx;
using UnityEngine;
using Zenject;

public class RecipeSceneDependencyLoadingSystem : SystemBehaviour
{
   [Inject] private StreamSystem StreamSystem;
   [Inject] private QualitySettingsSystem QualitySettingsSystem;
   /// <summary>
   /// Each setup's Setups entries supply the scene paths used in the load and unload events.
   /// </summary>
   public MultiSceneSetup RecipeCoreSetup;
   public MultiSceneSetup FridgeSetup;
   public MultiSceneSetup StoveSetup;
   public MultiSceneSetup OvenSetup;
   public MultiSceneSetup BBQSetup;
   public MultiSceneSetup CuttingBoardSetup;

   public override void OnEnable()
   {
      base.OnEnable();

      // Load scenes upon recipe starting.
      StreamSystem.RecipeStartedAndFaded
                  .Where(e => e != null)
                  .Subscribe(e =>
      {
         // Load requests go out in a fixed order: core, fridge, stove, oven, BBQ, then cutting
         // board.
         foreach (var setup in RecipeCoreSetup.Setups)
         {
            EventSystem.Publish(new LoadSceneEvent(setup.path, true));
         }

         foreach (var setup in FridgeSetup.Setups)
         {
            EventSystem.Publish(new LoadSceneEvent(setup.path, true));
         }

         foreach (var setup in StoveSetup.Setups)
         {
            EventSystem.Publish(new LoadSceneEvent(setup.path, true));
         }

         foreach (var setup in OvenSetup.Setups)
         {
            EventSystem.Publish(new LoadSceneEvent(setup.path, true));
         }

         foreach (var setup in BBQSetup.Setups)
         {
            EventSystem.Publish(new LoadSceneEvent(setup.path, true));
         }

         foreach (var setup in CuttingBoardSetup.Setups)
         {
            EventSystem.Publish(new LoadSceneEvent(setup.path, true));
         }

         if (QualitySettingsSystem.Performance.Value > DevicePerformance.Medium)
         {
         }

      })
      .AddTo(Disposer);

      // Unload scenes upon leaving or finishing a recipe.
      if (QualitySettingsSystem.Performance.Value <= DevicePerformance.Medium)
      {
         // The performance tier is read once, when the system is enabled, so this subscription
         // exists only if the tier was Medium or lower at that time.
         StreamSystem.RecipeCompletedAndFaded.Where(e => e != null)
                     .Merge(StreamSystem.RecipeRestartedAndFaded.Where(e => e != null))
                     .Subscribe(e =>
         {
            for(int i = 0; i < RecipeCoreSetup.Setups.Length; i++)
            {
               if (i == 0) // don't unload recipe debug scene
                  continue;
               EventSystem.Publish(new UnloadSceneEvent(RecipeCoreSetup.Setups[i].path, true));
            }

            foreach (var setup in FridgeSetup.Setups)
            {
               EventSystem.Publish(new UnloadSceneEvent(setup.path, true));
            }

            foreach (var setup in StoveSetup.Setups)
            {
               EventSystem.Publish(new UnloadSceneEvent(setup.path, true));
            }

            foreach (var setup in OvenSetup.Setups)
            {
               EventSystem.Publish(new UnloadSceneEvent(setup.path, true));
            }

            foreach (var setup in BBQSetup.Setups)
            {
               EventSystem.Publish(new UnloadSceneEvent(setup.path, true));
            }

            foreach (var setup in CuttingBoardSetup.Setups)
            {
               EventSystem.Publish(new UnloadSceneEvent(setup.path, true));
            }
         })
         .AddTo(Disposer);
      }

      // make sure we only unload the scene between meals if we cleaned the table
      bool hasCleaned = false;

      // hasCleaned follows the IsFinished flag of the latest CleaningEvent and is cleared when a
      // recipe starts or scenes are unloaded.
      EventSystem.OnEvent<CleaningEvent>()
                 .Subscribe(evt => hasCleaned = evt.IsFinished)
                 .AddTo(Disposer);

      StreamSystem.RecipeStartedAndFaded
                  .Subscribe(_ => hasCleaned = false)
                  .AddTo(Disposer);

      // Handles to the pending waits, kept so a repeated FinishedEatingMealEvent can cancel the
      // previous chain before starting a new one.
      IDisposable waitForCleaning = null;
      IDisposable waitForCamera = null;

      // after eating, wait for the table to be clean
      EventSystem.OnEvent<FinishedEatingMealEvent>()
                 .Subscribe(_ =>
      {
         if (waitForCleaning != null) 
            waitForCleaning.Dispose();

         if (waitForCamera != null)
            waitForCamera.Dispose();

         // Only the first finished cleaning after the meal counts, and this wait then completes.
         waitForCleaning = EventSystem.OnEvent<CleaningEvent>()
                                      .Where(evt => evt.IsFinished)
                                      .FirstOrDefault()
                                      .Subscribe(_2 =>
         {
            // then wait for the camera to idle at the table again
            waitForCamera = StreamSystem.CameraStream
                                        .Where(cc => cc.CameraTarget.Value.Type == CameraTargetTag.Table && cc.State.Value == CameraState.Idle)
                                       .FirstOrDefault()
                                       .Subscribe(_3 =>
            {
               // Unlike the completion path, this unloads every core scene, including the first,
               // and it runs regardless of the performance tier.
               UnloadScenes();
               hasCleaned = false;
            })

            .AddTo(Disposer);
         })
         .AddTo(Disposer);
      })
      .AddTo(Disposer);
   }

   /// <summary>
   /// Disabling the system requests an unload of every scene in all six setups.
   /// </summary>
   public override void OnDisable()
   {
      base.OnDisable();

      // Unloads every scene a recipe start loads.
      UnloadScenes();
   }

   /// <summary>
   /// Publishes UnloadSceneEvent for each path in all six setups, with stove before fridge, and
   /// with no scene skipped.
   /// </summary>
   private void UnloadScenes()
   {
      foreach (var setup in RecipeCoreSetup.Setups)
         EventSystem.Publish(new UnloadSceneEvent(setup.path, true));

      foreach (var setup in StoveSetup.Setups)
         EventSystem.Publish(new UnloadSceneEvent(setup.path, true));

      foreach (var setup in FridgeSetup.Setups)
         EventSystem.Publish(new UnloadSceneEvent(setup.path, true));

      foreach (var setup in OvenSetup.Setups)
         EventSystem.Publish(new UnloadSceneEvent(setup.path, true));

      foreach (var setup in BBQSetup.Setups)
         EventSystem.Publish(new UnloadSceneEvent(setup.path, true));

      foreach (var setup in CuttingBoardSetup.Setups)
         EventSystem.Publish(new UnloadSceneEvent(setup.path, true));
   }
}
