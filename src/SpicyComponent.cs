/*
 * ECS component holding a single int Level, initialized to zero.
 */
using AlphaECS;
using AlphaECS.Unity;
using UnityEngine;
using UnityEngine.EventSystems;

public class SpicyComponent : ComponentBehaviour
{
	public int Level = 0;
}
