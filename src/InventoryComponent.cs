/*
 * Inventory data: an intact flag starting true, an item material, reactive item and icon prefabs,
 * serialized item strings with their types, runtime item entities, item data, a reactive
 * outside-food container and item textures.
 */
using System.Collections.Generic;
using AlphaECS.Unity;
using UnityEngine;
using UnityEngine.UI;
using AlphaECS;
using UniRx;

public class InventoryComponent : ComponentBehaviour
{
	public BoolReactiveProperty Intact = new BoolReactiveProperty(true);
    public Material ItemMaterial;
	public GameObjectReactiveProperty ItemPrefab = new GameObjectReactiveProperty();
	public GameObjectReactiveProperty IconPrefab = new GameObjectReactiveProperty();
    /// <summary>
    /// Private but serialized, so it is set in the inspector yet not reachable from other classes.
    /// </summary>
    [SerializeField]
    private Transform IconParent;

	[HideInInspector]
	public List<string> SerializedItems = new List<string>();

	public List<SerializedItemType> ItemTypes = new List<SerializedItemType>();

	/// <summary>
	/// Holds runtime entities, so it is hidden from the inspector.
	/// </summary>
	[HideInInspector]
	public List<IEntity> ItemEntities = new List<IEntity>();

	public List<string> ItemData = new List<string>();

    public ReactiveProperty<OutsideFoodComponent> ItemContainer = new ReactiveProperty<OutsideFoodComponent>();
    public List<UnityEngine.Texture> ItemTextures = new List<UnityEngine.Texture>();
}
