/*
 * Carries a scene name and a fade flag; the flag defaults to true when the argument is omitted.
 */
using UnityEngine;

public class LoadSceneEvent
{
    public string SceneName;
    public bool ShouldFade;

    public LoadSceneEvent(string sceneName, bool shouldFade = true)
    {
        SceneName = sceneName;
        ShouldFade = shouldFade;
    }
}
