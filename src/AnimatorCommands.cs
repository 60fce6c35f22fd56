/// <summary>
/// Animator command values; None is zero, the value an unset field holds.
/// </summary>
public enum AnimatorCommands
{
    None,
    Enabling,
    Disabling,
    Activating,
    Deactivating,
    Maximizing,
    Minimizing,
    Unlocking,
    Locking,
    Interactable,
    NotInteractable,
    Hinting
}
