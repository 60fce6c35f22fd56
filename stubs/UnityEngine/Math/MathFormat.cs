// Helper of the UnityEngine math stand-in: the "(x, y, ...)" text Unity gives vectors and quaternions.
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    internal static class MathFormat
    {
        /// <summary>The values in brackets, in the given format (one decimal place by default), in the invariant culture.</summary>
        internal static string Tuple(params float[] values)
        {
            return Tuple("F1", values);
        }

        internal static string Tuple(string format, params float[] values)
        {
            return "(" + string.Join(", ", values.Select(v => v.ToString(format, CultureInfo.InvariantCulture))) + ")";
        }
    }
}
