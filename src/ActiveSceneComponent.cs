/*
 * Component that stores one scene name string on an entity.
 */
using AlphaECS;
using AlphaECS.Unity;

public class ActiveSceneComponent : ComponentBehaviour
{
    public string ActiveScene;
}
