/*
 * Turns an OvenToolType into a display string through a fixed static table, with the enum name as
 * fallback.
 */
using System.Collections.Generic;

public static class OvenToolUtilities
{
    /// <summary>
    /// Four entries, None through Skewer; read only after construction.
    /// </summary>
    private static Dictionary<OvenToolType, string> IDStringTable = new Dictionary<OvenToolType, string>()
    {
        {OvenToolType.None, "None"},
        {OvenToolType.Plate, "Plate"},
        {OvenToolType.Grill, "Grill"},
        {OvenToolType.Skewer, "Skewer"},
    };
    
    /// <summary>
    /// Extension method. OvenToolType.Skewer returns "Skewer"; a value missing from the table
    /// returns value.ToString().
    /// </summary>
    public static string AsString(this OvenToolType value)
    {
        if (IDStringTable.ContainsKey(value))
        {
            return IDStringTable[value];
        }

        return value.ToString();
    }
}
