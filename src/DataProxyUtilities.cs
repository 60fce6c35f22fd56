/*
 * Converts an Id to the string used in purchase item IDs through a fixed lookup table, falling
 * back to the enum name.
 */
using System.Collections.Generic;

public static class DataProxyUtilities
{
    /// <summary>
    /// Every entry matches its enum name except _2018_expansionpack01, which drops the leading
    /// underscore, so that Id yields "2018_expansionpack01".
    /// </summary>
    static Dictionary<Id, string> IDStringTable = new Dictionary<Id, string>()
    {
        {Id.None, "None"},
        {Id.ingredients01, "ingredients01"},
        {Id.ingredients02, "ingredients02"},
        {Id.ingredients03, "ingredients03"},
        {Id.ingredients04, "ingredients04"},
        
        {Id.utensils_stove, "utensils_stove"},
        {Id.utensils_oven, "utensils_oven"}, 
        {Id.utensils_blender, "utensils_blender"}, 
        {Id.utensils_cuttingboard, "utensils_cuttingboard"}, 
        {Id.utensils_bbq, "utensils_bbq"}, 
        {Id.recipe_salad, "recipe_salad"}, 
        {Id.recipe_sandwich, "recipe_sandwich"}, 
        {Id.recipe_pizza, "recipe_pizza"}, 
        
        {Id.utensils_bundle01, "utensils_bundle01"}, 
        {Id.recipe_bundle01, "recipe_bundle01"}, 
        {Id.ingredients_bundle01, "ingredients_bundle01"},
        {Id.themebundle_all01, "themebundle_all01"}, 
        {Id.recipe_smoothie, "recipe_smoothie"},
        
        {Id.ingredients_bundle02, "ingredients_bundle02"},
        {Id.utensils_bundle02, "utensils_bundle02"}, 
        {Id.recipe_bundle02, "recipe_bundle02"}, 
        
        {Id._2018_expansionpack01, "2018_expansionpack01"},
        {Id.themebundle_all02, "themebundle_all02"}, 
    };

    public static string AsString(this Id value)
    {
        if (IDStringTable.ContainsKey(value))
            return IDStringTable[value];
        // Ids without an entry, including integers cast to Id, fall back to ToString(), which
        // gives the enum name or the digits.
        return value.ToString();
    }
}
