/// <summary>
/// Where the screen fade is: clear, going dark before a scene loads or unloads, or clearing after.
/// </summary>
public enum FadeState
{
    None,
    FadingOut,
    FadingIn,
}
