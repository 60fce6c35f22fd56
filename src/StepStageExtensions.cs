/// <summary>
/// Contains ORs the bit at position (int)step into state and checks nothing changed, so it is true
/// only when that bit was already set. Example: state with bits 1 and 2 set (value 6) contains step
/// 1, since 6 | (1 &lt;&lt; 1) is still 6. A step value of 32 or more shifts past the int width.
/// </summary>
public static class StepStageExtensions
{
	// This is, as I understand, how you do flags, the int of Step is shifted 1 to the left once for each step.
	// Lowest is whatever int we in Step set Initial as.
	//
	// This allows us to compare wether the initial state has a flag for a specific or another step, like Step.First or Step.Second.
	// In the individual bowl scripts these are compared like this.
	// system.State.Step.Contains(Step.First) OR system.State.Step.Contains(Step.Second)
	// If the state was Step.First or Step.Second either of these would return true.

	public static bool Contains(this Step state, Step step) => state == (state |= (Step) (1 << (int) step));
    /// <summary>
    /// Same bit test as the Step overload, applied to Stage.
    /// </summary>
    public static bool Contains(this Stage state, Stage stage) => state == (state |= (Stage) (1 << (int) stage));
}
