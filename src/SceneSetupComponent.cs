/*
 * Data-only ECS component referencing one MultiSceneSetup asset.
 */
using UnityEngine;
using AlphaECS;
using AlphaECS.Unity;

public class SceneSetupComponent : ComponentBehaviour
{
    public MultiSceneSetup MultiSceneSetup;
}
