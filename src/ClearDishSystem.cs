/*
 * When the first clear-dish entity's toggle turns on, it waits one frame, switches on every
 * reset-dish toggle, and destroys each dish's view object and every child of each add-dish
 * container. It then turns its own toggle off on the next frame. The toggle is switched on
 * automatically when navigation reaches Step.None or when an UndoInventoryCanceledEvent arrives.
 */
using System.Linq;
using UnityEngine;
using UniRx;
using Zenject;
using AlphaECS;
using AlphaECS.Unity;

public class ClearDishSystem : SystemBehaviour {
    IGroup DestroyDishEntities, ResetDishEntities, AddDishEntities;

    [Inject]
    public StreamSystem StreamSystem { get; set; }
    [Inject]
    public DishEntities DishEntities { get; set; }
    [Inject]
    StageNavigationEntities StageNavigationEntities { get; set; }
    
    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory) {
        base.Initialize(eventSystem, poolManager, groupFactory);
        
        DestroyDishEntities = CreateGroup(typeof(ClearDishComponent), typeof(StageToggle));
        ResetDishEntities = CreateGroup(typeof(ResetDishComponent), typeof(StageToggle));
        AddDishEntities = CreateGroup(typeof(AddDishComponent));
    }

    public override void OnEnable() {
        base.OnEnable();

        // First() wires only the first entity added to the group; later clear-dish entities get no
        // subscription.
        DestroyDishEntities.OnAdd().First().Subscribe(entity => {
            ClearDishComponent destroyDish = entity.GetComponent<ClearDishComponent>();
            StageToggle toggle = entity.GetComponent<StageToggle>();

            toggle.isOn.DistinctUntilChanged().Where(b => b == true).DelayFrame(1).Subscribe(useless => {
                ResetDishEntities.Entities.Select(x => x.GetComponent<StageToggle>()).ForEachRun<StageToggle, bool>(x => { return x.IsOn = true; });

                for(int i = 0; i < DishEntities.Entities.Count; i++) {
                    ViewComponent view = DishEntities.Entities[i].GetComponent<ViewComponent>();
                    Object.Destroy(view.Transforms[0].gameObject);
                }

                foreach(IEntity entry in AddDishEntities.Entities) {
                    Transform targetContainer = entry.GetComponent<AddDishComponent>().Container.Value;

                    // Object.Destroy is deferred to the end of the frame, so childCount stays
                    // fixed and indexing by j reaches every child.
                    for(int j = 0; j < targetContainer.childCount; j++) {
                        Object.Destroy(targetContainer.GetChild(j).gameObject);
                    }
                }
                
                Observable.NextFrame().Subscribe(_ => {

                    toggle.IsOn = false;

                }).AddTo(Disposer).AddTo(destroyDish.Disposer);

            }).AddTo(Disposer).AddTo(destroyDish.Disposer);

            // Both sources only set the toggle on; the handler above does the clearing.
            Observable.Merge(
                StageNavigationEntities.CurrentStepStage.DistinctUntilChanged().Where(x => x.Step == Step.None).Select(_ => true),
                EventSystem.OnEvent<UndoInventoryCanceledEvent>().Select(_ => true)
            ).Subscribe(_ =>  {
                toggle.IsOn = true;
            }).AddTo(Disposer);
        }).AddTo(Disposer);
    }
}
