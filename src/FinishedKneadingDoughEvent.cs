/// <summary>
/// Empty class whose type alone is its entire content.
/// </summary>
public class FinishedKneadingDoughEvent { }
