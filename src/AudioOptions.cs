using System;

/// <summary>
/// How an AudioEvent is posted: its action, whether it plays while the screen fades, its delay in
/// seconds and whether it plays at its target.
/// </summary>
[Serializable]
public class AudioOptions
{
    public PlayType PlayType;
    public bool PlayDuringFade;
    public float Delay;
    public bool Is3D;
}
