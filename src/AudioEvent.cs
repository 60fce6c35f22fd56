using UnityEngine;

/// <summary>
/// A named sound for AudioSystem to post; Target is where a 3D sound plays.
/// </summary>
public class AudioEvent
{
    public string EventName;
    public AudioOptions Options;
    public GameObject Target;
}
