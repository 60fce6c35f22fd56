/*
 * Data-only ECS component listing the runtime platforms it applies to.
 */
using UnityEngine;
using AlphaECS;
using AlphaECS.Unity;

public class PlatformDependentComponent : ComponentBehaviour
{
	public RuntimePlatform[] ActivePlatforms;
}
