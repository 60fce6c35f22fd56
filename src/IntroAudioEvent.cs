/*
 * Carries one bool, HasPlayedIntro, given to the constructor.
 */
using UnityEngine;

public class IntroAudioEvent
{
    public bool HasPlayedIntro;

    public IntroAudioEvent (bool hasPlayedIntro)
    {
        HasPlayedIntro = hasPlayedIntro;
    }
}
