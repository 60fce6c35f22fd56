// Stand-in for Unity's Gradient, GradientColorKey, GradientAlphaKey and GradientMode (UnityEngine): colour-over-time ramps evaluated from keys.
using System;

namespace UnityEngine
{
    /// <summary>How a Gradient fills the space between keys.</summary>
    public enum GradientMode
    {
        /// <summary>Linear blend between neighbouring keys.</summary>
        Blend = 0,
        /// <summary>Each key's value holds until that key's time (no blending).</summary>
        Fixed = 1,
        /// <summary>Blend in linear colour space (alpha still blends linearly).</summary>
        PerceptualBlend = 2
    }

    /// <summary>A colour at a time (0..1) in a Gradient; the colour's own alpha is ignored.</summary>
    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    /// <summary>An alpha value at a time (0..1) in a Gradient.</summary>
    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    /// <summary>
    /// Colour ramp over 0..1 built from separate colour and alpha keys. A new gradient is opaque
    /// white throughout. Before the first key and after the last the end key's value holds.
    /// </summary>
    [Serializable]
    public class Gradient : IEquatable<Gradient>
    {
        private GradientColorKey[] m_ColorKeys;
        private GradientAlphaKey[] m_AlphaKeys;

        public Gradient()
        {
            m_ColorKeys = new[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
            m_AlphaKeys = new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
            mode = GradientMode.Blend;
        }

        public GradientMode mode { get; set; }

        /// <summary>Copy of the colour keys in time order; assigning replaces them.</summary>
        public GradientColorKey[] colorKeys
        {
            get { return (GradientColorKey[])m_ColorKeys.Clone(); }
            set { m_ColorKeys = SortColorKeys(value); }
        }

        /// <summary>Copy of the alpha keys in time order; assigning replaces them.</summary>
        public GradientAlphaKey[] alphaKeys
        {
            get { return (GradientAlphaKey[])m_AlphaKeys.Clone(); }
            set { m_AlphaKeys = SortAlphaKeys(value); }
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        private static GradientColorKey[] SortColorKeys(GradientColorKey[] keys)
        {
            GradientColorKey[] copy = keys == null ? new GradientColorKey[0] : (GradientColorKey[])keys.Clone();
            float[] times = new float[copy.Length];
            for (int i = 0; i < copy.Length; i++)
            {
                times[i] = copy[i].time;
            }
            Array.Sort(times, copy);
            return copy;
        }

        private static GradientAlphaKey[] SortAlphaKeys(GradientAlphaKey[] keys)
        {
            GradientAlphaKey[] copy = keys == null ? new GradientAlphaKey[0] : (GradientAlphaKey[])keys.Clone();
            float[] times = new float[copy.Length];
            for (int i = 0; i < copy.Length; i++)
            {
                times[i] = copy[i].time;
            }
            Array.Sort(times, copy);
            return copy;
        }

        /// <summary>The gradient's colour at time (clamped to 0..1).</summary>
        public Color Evaluate(float time)
        {
            time = Mathf.Clamp01(time);
            Color rgb = EvaluateColor(time);
            rgb.a = EvaluateAlpha(time);
            return rgb;
        }

        private Color EvaluateColor(float time)
        {
            if (m_ColorKeys.Length == 0)
            {
                return Color.white;
            }
            int next = 0;
            while (next < m_ColorKeys.Length && m_ColorKeys[next].time < time)
            {
                next++;
            }
            if (next == 0)
            {
                return m_ColorKeys[0].color;
            }
            if (next == m_ColorKeys.Length)
            {
                return m_ColorKeys[m_ColorKeys.Length - 1].color;
            }
            GradientColorKey a = m_ColorKeys[next - 1];
            GradientColorKey b = m_ColorKeys[next];
            if (mode == GradientMode.Fixed)
            {
                return b.color;
            }
            float t = b.time > a.time ? (time - a.time) / (b.time - a.time) : 1f;
            if (mode == GradientMode.PerceptualBlend)
            {
                // This stub blends the two colours in linear space and converts the result back to
                // gamma. Unity's PerceptualBlend blends in the Oklab colour space instead, so
                // colours between keys can differ from Unity's.
                return Color.LerpUnclamped(a.color.linear, b.color.linear, t).gamma;
            }
            return Color.LerpUnclamped(a.color, b.color, t);
        }

        private float EvaluateAlpha(float time)
        {
            if (m_AlphaKeys.Length == 0)
            {
                return 1f;
            }
            int next = 0;
            while (next < m_AlphaKeys.Length && m_AlphaKeys[next].time < time)
            {
                next++;
            }
            if (next == 0)
            {
                return m_AlphaKeys[0].alpha;
            }
            if (next == m_AlphaKeys.Length)
            {
                return m_AlphaKeys[m_AlphaKeys.Length - 1].alpha;
            }
            GradientAlphaKey a = m_AlphaKeys[next - 1];
            GradientAlphaKey b = m_AlphaKeys[next];
            if (mode == GradientMode.Fixed)
            {
                return b.alpha;
            }
            float t = b.time > a.time ? (time - a.time) / (b.time - a.time) : 1f;
            return a.alpha + (b.alpha - a.alpha) * t;
        }

        public bool Equals(Gradient other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            if (mode != other.mode || m_ColorKeys.Length != other.m_ColorKeys.Length || m_AlphaKeys.Length != other.m_AlphaKeys.Length)
            {
                return false;
            }
            for (int i = 0; i < m_ColorKeys.Length; i++)
            {
                if (!m_ColorKeys[i].Equals(other.m_ColorKeys[i]))
                {
                    return false;
                }
            }
            for (int i = 0; i < m_AlphaKeys.Length; i++)
            {
                if (!m_AlphaKeys[i].Equals(other.m_AlphaKeys[i]))
                {
                    return false;
                }
            }
            return true;
        }

        public override bool Equals(object o)
        {
            return Equals(o as Gradient);
        }

        public override int GetHashCode()
        {
            int hash = (int)mode;
            foreach (GradientColorKey key in m_ColorKeys)
            {
                hash = hash * 31 + key.GetHashCode();
            }
            foreach (GradientAlphaKey key in m_AlphaKeys)
            {
                hash = hash * 31 + key.GetHashCode();
            }
            return hash;
        }
    }
}
