/*
 * Holds a maximum volume, 800 by default.
 */
using AlphaECS.Unity;
using UnityEngine;

public class VolumeComponent : ComponentBehaviour
{
	public float MaxVolume = 800f;
}
