/// <summary>
/// Carries a recipe's new step and stage.
/// </summary>
public class StepStageChangedEvent
{
    public StepStage State;

    public StepStageChangedEvent(StepStage state)
    {
        State = state;
    }
}
