/// <summary>
/// A recipe's step. Values are bit positions for StepStageExtensions.Contains, so a tag holds a set of
/// steps as a mask.
/// </summary>
public enum Step
{
    None,
    Step1,
    Step2,
    Step3,
    Step4,
    Any
}
