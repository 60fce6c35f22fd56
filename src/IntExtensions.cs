/*
 * Caches the string form of each int passed to AsString, preloaded for 0 to 10, so repeated values
 * reuse one string.
 */
using System.Collections.Generic;

public static class IntExtensions
{
    static Dictionary<int, string> IntStringTable = new Dictionary<int, string> { { 0, "0" }, { 1, "1" }, { 2, "2" }, { 3, "3" }, { 4, "4" }, { 5, "5" }, { 6, "6" }, { 7, "7" }, { 8, "8" }, { 9, "9" }, { 10, "10" } };

    public static string AsString(this int value)
    {
        if (!IntStringTable.ContainsKey(value))
        {
            IntStringTable.Add(value, value.ToString());
        }

        return IntStringTable[value];
    }
}
