/// <summary>
/// Event naming a scene to unload; it fades unless shouldFade is false.
/// </summary>
public class UnloadSceneEvent
{
    public string SceneName;
    public bool ShouldFade;

    public UnloadSceneEvent(string sceneName, bool shouldFade = true)
    {
        SceneName = sceneName;
        ShouldFade = shouldFade;
    }
}
