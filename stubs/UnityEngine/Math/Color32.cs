// Stand-in for Unity's Color32 (UnityEngine): RGBA colour with byte channels, convertible from Color.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// RGBA colour with 0..255 byte channels. Converting from Color clamps each channel to 0..1
    /// and rounds to the nearest byte.
    /// </summary>
    [Serializable]
    public struct Color32 : IFormattable
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static implicit operator Color32(Color c)
        {
            return new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));
        }

        private static byte ToByte(float channel)
        {
            return (byte)Math.Round(Mathf.Clamp01(channel) * 255f);
        }

        public override string ToString()
        {
            return ToString(null, null);
        }

        /// <summary>Formats as "RGBA(r, g, b, a)".</summary>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (formatProvider == null)
            {
                formatProvider = CultureInfo.InvariantCulture.NumberFormat;
            }
            return "RGBA(" + r.ToString(format, formatProvider) + ", " + g.ToString(format, formatProvider) + ", "
                + b.ToString(format, formatProvider) + ", " + a.ToString(format, formatProvider) + ")";
        }
    }
}
