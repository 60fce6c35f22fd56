/// <summary>
/// Play actions for sound or music; None is zero, the default.
/// </summary>
public enum PlayType
{
    None,
    Play,
    Stop,
    FadeIn,
    FadeOut,
}
