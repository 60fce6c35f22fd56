/*
 * Property bag holding a recipe entity and a dish Transform, both set after construction.
 */
using AlphaECS;
using UnityEngine;

public class RecipeOrderedEvent
{
	public RecipeOrderedEvent(){}
	public IEntity Recipe { get; set; }
	public Transform Dish { get; set; }
}
