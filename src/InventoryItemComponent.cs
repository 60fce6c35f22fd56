/*
 * Item data: a reactive column-row vector starting at zero, ingredient and substitute objects,
 * food type, priority and a script-activation flag.
 */
using UnityEngine;
using AlphaECS.Unity;
using UniRx;

public class InventoryItemComponent : ComponentBehaviour
{
	public Vector3ReactiveProperty ColumnRow = new Vector3ReactiveProperty(Vector3.zero);
	public GameObject Ingredient;
	public GameObject Substitute;
	public FoodType FoodType;
	public int Priority;
    public bool SetActiveViaScript = false;

}
