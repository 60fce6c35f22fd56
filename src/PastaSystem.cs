/*
 * Drives one pasta object's state through the pasta recipe from the events StreamSystem publishes.
 * When a recipe starts and fades in, existing pasta objects are destroyed. Progression events for
 * the pasta recipe map each step and stage to a PastaState. The first step also finds or makes the
 * pasta and hooks a stove user to a boiling heater. The pasta in use is kept in the pastaComponent
 * field, which the later steps read after that first step has set it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlphaECS;
using AlphaECS.Unity;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;
using Quaternion = UnityEngine.Quaternion;
using Vector3 = UnityEngine.Vector3;

public class PastaSystem  : SystemBehaviour
{
    public GameObject PastaPrefab;
    public GameObject PastaSaucePrefab;
    
    StageNavigationComponent PastaRecipe;
    PastaComponent pastaComponent;

    [Inject]
    StageNavigationEntities StageNavigationEntities {get; set;}
    [Inject] 
    public StageToggleEntities StageToggleEntities { get; set; }
    [Inject]
    StreamSystem StreamSystem { get; set; }
    
    
    IGroup PastaEntities;
    
    IGroup StoveUserGroup;
    IGroup HeaterGroup;

    public override void Initialize(AlphaECS.IEventSystem eventSystem, AlphaECS.IPoolManager poolManager, AlphaECS.GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);
        
        PastaEntities = CreateGroup(new HashSet<Type>
        {
            typeof(PastaComponent),
        });
        
        StoveUserGroup = CreateGroup(new HashSet<Type>
        {
            typeof(StoveUserComponent)
        });
        
        HeaterGroup = CreateGroup(new HashSet<Type>
        {
            typeof(HeaterComponent)
        });
    }

    public override void OnEnable()
    {
        base.OnEnable();
        
        // Filters out null recipe entities; a default RecipeName leaves the pasta in place.
        StreamSystem.RecipeStartedAndFaded
            .Where(entity => entity != null)
            .Subscribe(entity =>
            {
                var recipeTagComponent = entity.GetComponent<RecipeTagComponent>();
                if (recipeTagComponent.RecipeName != default(RecipeType))
                {
                     // Collecting the views into a list first gives a fixed snapshot of the group
                     // to loop over while objects are destroyed.
                     var pastaTracker = PastaEntities.Entities.Select(e => e.GetComponent<ViewComponent>()).ToList();
                     foreach (var pastaView in pastaTracker)
                     {
                         if (pastaView != null && pastaView.Transforms[0] != null)
                         {
                             UnityEngine.Object.Destroy(pastaView.Transforms[0].gameObject);
                         }
                     }
                }
            }).AddTo(Disposer);

        StreamSystem.ProgressionStream
            .Where(e => e.RecipeName == RecipeType.Pasta)
            .Subscribe(evt =>
            {
                var stepStage = evt.State;
                // Each Step/Stage pair picks one PastaState. Step1 with the default stage resets
                // to Raw, Stage2 marks pasta added and Stage3 sends it to the drainer. Step3 moves
                // it to the plate, then waits for sauces, then marks them added. Any Step4 event
                // marks condiments added.
                if (stepStage.Step == Step.Step1 && stepStage.Stage == default(Stage))
                {
                    // Reuses the first pasta entity if one exists; a new one comes from
                    // PastaPrefab under this transform only when none is found and the step checks
                    // pass.
                    pastaComponent = PastaEntities.Entities.Select(p => p.GetComponent<PastaComponent>()).FirstOrDefault();
                    
                    if (pastaComponent == null && stepStage.Step != default(Step) && stepStage.Step != Step.Step4)
                    {
                        pastaComponent = PrefabFactory.Instantiate(PastaPrefab, transform, true).GetComponent<PastaComponent>();
                        pastaComponent.State.Value = PastaState.Raw;
                        
                    }
                    pastaComponent.State.Value = PastaState.Raw;
                    
                    IDisposable cancel = null;
                    // Pairs the latest added stove user with the latest added heater. Once a
                    // pairing has a Boil heater, that heater becomes the user's CurrentHeater and
                    // the subscription disposes itself. The null check on cancel covers a pairing
                    // made during Subscribe, before cancel is assigned.
                    cancel = StoveUserGroup.OnAdd().CombineLatest(HeaterGroup.OnAdd(), (stoveUserEntity, heaterEntity) =>
                    {
                        if (stoveUserEntity == null || heaterEntity == null)
                        {
                            return false;
                        }
                        
                        var stoveUserComponent = stoveUserEntity.GetComponent<StoveUserComponent>();
                        var heaterComponent = heaterEntity.GetComponent<HeaterComponent>();
                        if (stoveUserComponent == null || heaterComponent == null)
                        {
                            return false;
                        }
                        if (heaterComponent.HeatType.Value == HeatType.Boil)
                        {
                            stoveUserComponent.CurrentHeater.Value = heaterComponent;
                            if (cancel != null)
                            {
                                cancel.Dispose();
                            }
                        }
                        return true;
                    }).Subscribe().AddTo(Disposer);
                }
                else if (stepStage.Step == Step.Step1 && stepStage.Stage == Stage.Stage2)
                {
                    pastaComponent.State.Value = PastaState.AddedPastas;
                }
                else if (stepStage.Step == Step.Step1 && stepStage.Stage == Stage.Stage3)
                {
                    pastaComponent.State.Value = PastaState.GoToDrainer;
                }
                else if (stepStage.Step == Step.Step3 && stepStage.Stage == default(Stage))
                {
                    pastaComponent.State.Value = PastaState.MoveToPlate;
                }
                else if (stepStage.Step == Step.Step3 && stepStage.Stage == Stage.Stage2)
                {
                    pastaComponent.State.Value = PastaState.WaitForSauces;
                }
                else if (stepStage.Step == Step.Step3 && stepStage.Stage == Stage.Stage3)
                {
                    pastaComponent.State.Value = PastaState.AddedSauces;
                }
                else if (stepStage.Step == Step.Step4)
                {
                    pastaComponent.State.Value = PastaState.AddedCondiments;
                }
                
                // Runs after every progression event. When the pasta is disabled, its object is
                // destroyed one frame later if its state is AddedCondiments. TakeWhile ends the
                // stream once the pasta compares equal to null, as Unity objects do after being
                // destroyed.
                pastaComponent.OnDisableAsObservable()
                    .DelayFrame(1)
                    .TakeWhile(_ => pastaComponent != null)
                    .Where(_ => pastaComponent.State.Value == PastaState.AddedCondiments)
                    .Subscribe(unit => UnityEngine.Object.Destroy(pastaComponent.gameObject)).AddTo(Disposer);
                
            }).AddTo(Disposer);
    }
}
