/*
 * Data-only ECS component pairing a mesh renderer with a mesh filter.
 */
using UnityEngine;
using AlphaECS;
using AlphaECS.Unity;

public class SimpleDishwareComponent : ComponentBehaviour
{
	public MeshRenderer MeshRenderer;
	public MeshFilter MeshFilter;
}
