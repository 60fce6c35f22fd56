/*
 * Toggles game objects by stage step. When an entity with a StepActivableComponent joins the
 * group, it is hidden on the next frame if no navigation component exists or the current step is
 * not in its ActiveSteps. From then on, each StepStageChangedEvent shows or hides it by the same
 * test. Subscriptions end when either the system's disposer or the component's disposer is
 * disposed.
 */
using AlphaECS;
using AlphaECS.Unity;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

public class StepActiveSystem : SystemBehaviour
{

    private AlphaECS.IGroup stepActivatables;

    public override void Initialize(AlphaECS.IEventSystem eventSystem, AlphaECS.IPoolManager poolManager, AlphaECS.GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);
        
        // The group reports entities that carry a StepActivableComponent, and OnEnable subscribes
        // to their additions.
        this.stepActivatables = CreateGroup(typeof(StepActivableComponent));
    }

    override public void OnEnable()
    {
        base.OnEnable();
        
        stepActivatables.OnAdd().Subscribe(entity =>
        {
            var stepActivatable = entity.GetComponent<StepActivableComponent>();

            StageNavigationComponent stageNavigationComponent = this.StageNavigationEntities.CurrentStageNavigationComponent;

            // A matching current step leaves the object as it is; it is not activated here.
            if (stageNavigationComponent == null || !stepActivatable.ActiveSteps.Contains(stageNavigationComponent.CurrentStage.Value.Step))
            {
                // The hide waits one frame, so it runs after this add callback returns.
                Observable.NextFrame().Subscribe(_ =>
                {
                    stepActivatable.gameObject.SetActive(false);
                }).AddTo(this.Disposer).AddTo(stepActivatable.Disposer);
            }

            // Each added entity gets its own subscription; the activeSelf checks call SetActive
            // only when the state would change.
            EventSystem.OnEvent<StepStageChangedEvent>()
                .Subscribe(e =>
                {
                    if (stepActivatable.ActiveSteps.Contains(e.State.Step))
                    {
                        if (!stepActivatable.gameObject.activeSelf)
                        {
                            stepActivatable.gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        if (stepActivatable.gameObject.activeSelf)
                        {
                            stepActivatable.gameObject.SetActive(false);
                        }
                    }
                }).AddTo(this.Disposer).AddTo(stepActivatable.Disposer);
        }).AddTo(this.Disposer);
    }

    /// <summary>
    /// Injected by Zenject and read again on each entity addition.
    /// </summary>
    [Inject]
    public StageNavigationEntities StageNavigationEntities { get; set; }
}
