/// <summary>
/// A recipe's step and stage with the camera's state and target at that moment.
/// </summary>
public class StageNavigationEvent
{
    public StepStage State;
    public RecipeType RecipeName;
    public CameraState CameraState;
    public CameraTarget CameraTarget;
    public CameraTargetTag CameraTargetTag;

    public StageNavigationEvent(StepStage state, RecipeType recipeName, CameraState cameraState, CameraTarget cameraTarget, CameraTargetTag cameraTargetTag)
    {
        State = state;
        RecipeName = recipeName;
        CameraState = cameraState;
        CameraTarget = cameraTarget;
        CameraTargetTag = cameraTargetTag;
    }
}
