/*
 * Returns the name of each ContainerType from a fixed table. The grouped comments split the
 * entries into containers, sauces and other seasonings.
 */
using System.Collections.Generic;


public static class ContainerUtilities
{
    static Dictionary<ContainerType, string> IDStringTable = new Dictionary<ContainerType, string>()
    {
        { ContainerType.None, "None" },

        // Container
        { ContainerType.TinyGlass, "TinyGlass" },
        { ContainerType.Glass, "Glass" },
        { ContainerType.TinyPlastic, "TinyPlastic" },
        { ContainerType.Plastic, "Plastic" },
        { ContainerType.Organic, "Organic" },

        // Sauce
        { ContainerType.PastaSauce, "PastaSauce" },
        { ContainerType.PizzaSauce, "PizzaSauce" },
        { ContainerType.Cheese, "Cheese" },
        { ContainerType.CheeseStick, "CheeseStick" },
        { ContainerType.FlagStick, "FlagStick" },
        { ContainerType.OliveStick, "OliveStick" },
        { ContainerType.Rice, "Rice" },

        // Others
        { ContainerType.Salt, "Salt" },
        { ContainerType.Pepper, "Pepper" },
        { ContainerType.ChiliPowder, "ChiliPowder" },
        { ContainerType.SaladDressing, "SaladDressing" },
    };
    public static string AsString(this ContainerType value)
    {
        // The lookup uses the indexer, so a ContainerType with no entry throws
        // KeyNotFoundException instead of returning null. When a member is added to ContainerType,
        // its pair has to be added to the table above, or AsString fails for that value at
        // runtime.
        return IDStringTable[value];
    }
}
