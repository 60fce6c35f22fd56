/*
 * Data-only ECS component pointing at one water transform.
 */
using UnityEngine;
using AlphaECS;
using AlphaECS.Unity;

public class PotComponent : ComponentBehaviour
{
	public Transform Water;
}
