/*
 * Data-only ECS component with an audio name prefix, a suffix and options.
 */
using UnityEngine;
using AlphaECS;
using AlphaECS.Unity;


public class PlayAudioWhenDisableComponent : ComponentBehaviour
{
    public string AudioPrefix;
    public string AudioSuffix;
    public AudioOptions Options;
}
