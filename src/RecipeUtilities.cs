/*
 * Turns a RecipeType into a display string through a fixed static table, falling back to the enum
 * name.
 */
using System.Collections.Generic;

public static class RecipeUtilities
{
    /// <summary>
    /// Eight entries, including None and Any; read only after construction.
    /// </summary>
    private static Dictionary<RecipeType, string> IDStringTable = new Dictionary<RecipeType, string>()
    {
        { RecipeType.Pasta, "Pasta" },
        { RecipeType.Pizza, "Pizza" },
        { RecipeType.Salad, "Salad" },
        { RecipeType.Sandwich, "Sandwich" },
        { RecipeType.Wok, "Wok" },
		{ RecipeType.None, "None" },
        { RecipeType.Any, "Any" },
        { RecipeType.Smoothie, "Smoothie" }
    };
    
    /// <summary>
    /// Extension method. RecipeType.Pizza returns "Pizza"; any value missing from the table goes
    /// through ToString() instead of throwing.
    /// </summary>
    public static string AsString(this RecipeType value)
    {
        if (IDStringTable.ContainsKey(value))
        {
            return IDStringTable[value];
        }

        return value.ToString();
    }
}
