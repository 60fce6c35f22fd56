/*
 * Data-only ECS component pairing a physic material with a layer mask and a trigger area.
 */
using UnityEngine;
using AlphaECS;
using AlphaECS.Unity;
using UnityEngine.Serialization;

public class PhysicsMaterialEffectorComponent : ComponentBehaviour
{
	public PhysicMaterial PhysicMaterial;
	public LayerMask Layers;
	public Collider TriggerArea;
}
