/*
 * Scriptable asset pairing an Id with child proxies and a reactive unlocked flag. IAPListener
 * loads these from Resources and sets the flag on purchase.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;

public enum Id
{
    None,

    ingredients01,
    ingredients02,
    ingredients03,
    ingredients04,

    utensils_stove,
    utensils_oven,
    utensils_blender,
    utensils_cuttingboard,
    utensils_bbq,
    recipe_salad,
    recipe_sandwich,
    recipe_pizza,

    utensils_bundle01,
    recipe_bundle01,
    ingredients_bundle01,
    themebundle_all01,
    recipe_smoothie,

    ingredients_bundle02,
    utensils_bundle02,
    recipe_bundle02,

    /// <summary>
    /// Leading underscore because identifiers cannot start with a digit; AsString maps it to the
    /// text without it.
    /// </summary>
    _2018_expansionpack01,
    themebundle_all02,
}

[CreateAssetMenu(menuName="DataProxy")]
public class DataProxy : ScriptableObject
{
    public Id Id;
    public List<DataProxy> DataProxies = new List<DataProxy>();
    public BoolReactiveProperty HasUnlocked;
}
