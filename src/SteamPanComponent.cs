/*
 * Data-only ECS component with two GameObject arrays and one steam particle system.
 */
using UnityEngine;
using AlphaECS;
using AlphaECS.Unity;

public class SteamPanComponent : ComponentBehaviour
{
	public GameObject[] steamPanComponents;
	public GameObject[] potComponents;
	public ParticleSystem steamParticle;	
}
