/// <summary>
/// It has no members, so subscribers learn only that it was published.
/// </summary>
public class StirrerDraggedEvent { }
