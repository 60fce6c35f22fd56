/// <summary>
/// Camera effect kinds; None is zero, what unset fields hold.
/// </summary>
public enum CameraVFX
{
    None,
    Shake,
    FadeIn,
    FadeOut
}
