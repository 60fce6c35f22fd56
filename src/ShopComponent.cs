/*
 * Data-only ECS component holding one DataProxy item.
 */
using UnityEngine;
using AlphaECS;
using AlphaECS.Unity;

public class ShopComponent : ComponentBehaviour
{
    public DataProxy ShopItem;
}
