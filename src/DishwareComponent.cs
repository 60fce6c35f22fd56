/*
 * Data-only ECS component linking a dishware's renderer and mesh to a reactive prefab slot and a
 * list of simpler dishware parts.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using AlphaECS;
using AlphaECS.Unity;

public class DishwareComponent : ComponentBehaviour
{
	public MeshRenderer MeshRenderer;
	public MeshFilter MeshFilter;
	public DishwareType DishwareType;
	/// <summary>
	/// Created here, so subscribers never meet a null property even before a prefab is assigned.
	/// </summary>
	public GameObjectReactiveProperty SimpleDishwarePrefab = new GameObjectReactiveProperty();
	public List<SimpleDishwareComponent> SimpleDishwares = new List<SimpleDishwareComponent>();
}
