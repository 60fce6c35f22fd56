using System;
using AlphaECS;
using UniRx;

/// <summary>
/// The recipes' stage navigators. Follows the one whose stage changed last: CurrentStepStage holds its
/// step and stage, and each change is published as a StepStageChangedEvent. CurrentStageEvent is the
/// last StageNavigationEvent.
/// </summary>
public class StageNavigationEntities : Group
{
    public StageNavigationEvent CurrentStageEvent;
    public StepStageReactiveProperty CurrentStepStage = new StepStageReactiveProperty();
    public StageNavigationComponent CurrentStageNavigationComponent;

    public StageNavigationEntities() : base(typeof(StageNavigationComponent)) { }

    /// <summary>Every frame until the current step and stage next change.</summary>
    public IObservable<long> EveryUpdateUntilStageChanged()
    {
        return Observable.EveryUpdate().TakeUntil(CurrentStepStage.Skip(1));
    }

    protected override void OnSetup()
    {
        OnAdd().Subscribe(entity =>
        {
            var navigation = entity.GetComponent<StageNavigationComponent>();
            if (CurrentStageNavigationComponent == null) CurrentStageNavigationComponent = navigation;

            navigation.CurrentStage.DistinctUntilChanged().Skip(1).Subscribe(stepStage =>
            {
                CurrentStageNavigationComponent = navigation;
                CurrentStepStage.Value = stepStage;
                EventSystem.Publish(new StepStageChangedEvent(stepStage));
            }).AddTo(navigation.Disposer);
        });
    }
}
