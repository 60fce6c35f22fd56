/// <summary>
/// A stage within a step; Stage1 is the default. Values are bit positions, as for Step.
/// </summary>
public enum Stage
{
    Stage1,
    Stage2,
    Stage3,
    Stage4,
    Stage5,
    Any
}
