/*
 * Turns a HeatType into a display string through a fixed static lookup table, falling back to the
 * enum's own name for any value not listed.
 */
using System.Collections.Generic;

public static class HeatTypeUtilities
{
    /// <summary>
    /// Built once when the class is first used and only read afterwards; seven entries, None
    /// through Grill.
    /// </summary>
    private static Dictionary<HeatType, string> IDStringTable = new Dictionary<HeatType, string>()
    {
        {HeatType.None, "None"},
        {HeatType.Boil, "Boil"},
        {HeatType.Fry, "Fry"},
        {HeatType.Steam, "Steam"},
        {HeatType.Deepfry, "Deepfry"},
        {HeatType.DeepfryPot, "DeepfryPot"},
        {HeatType.Grill, "Grill"} 
    };
    
    /// <summary>
    /// Extension method, so it is called as value.AsString(). ContainsKey then the indexer make two
    /// lookups; HeatType.Grill gives "Grill", and a value missing from the table reaches the
    /// ToString fallback instead of throwing.
    /// </summary>
    public static string AsString(this HeatType value)
    {
        if (IDStringTable.ContainsKey(value))
        {
            return IDStringTable[value];
        }

        return value.ToString();
    }
}
