/// <summary>
/// The smallest volume a cut may take (cm^3), shared by every slice; put back to the default on leaving the board.
/// </summary>
public static class SliceUtilities
{
    public const float DefaultGlobalMinCutVolume = 128f;
    public static float GlobalMinCutVolume = DefaultGlobalMinCutVolume;
}
