/// <summary>
/// What a deformable sauce is doing: settled, reset to its origin or its previous mesh, spreading, or completed.
/// </summary>
public enum SauceState
{
    Idle,
    Origin,
    Previous,
    Transitioning,
    Completed
}
