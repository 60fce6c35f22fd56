// Stand-in for Unity's AnimationCurve and Keyframe (UnityEngine): keyed float curve evaluated with cubic Hermite segments.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// One key of an AnimationCurve: a value at a time, with the slopes (value per unit time)
    /// arriving at and leaving the key. An infinite tangent makes the segment a step.
    /// </summary>
    [Serializable]
    public struct Keyframe
    {
        private float m_Time;
        private float m_Value;
        private float m_InTangent;
        private float m_OutTangent;

        public Keyframe(float time, float value)
        {
            m_Time = time;
            m_Value = value;
            m_InTangent = 0f;
            m_OutTangent = 0f;
        }

        public float time
        {
            get { return m_Time; }
            set { m_Time = value; }
        }

        public float value
        {
            get { return m_Value; }
            set { m_Value = value; }
        }

        public float inTangent
        {
            get { return m_InTangent; }
            set { m_InTangent = value; }
        }

        public float outTangent
        {
            get { return m_OutTangent; }
            set { m_OutTangent = value; }
        }
    }

    /// <summary>
    /// Float curve through keys sorted by time. Between two keys it follows a cubic Hermite
    /// segment using the left key's outTangent and the right key's inTangent; before the first
    /// key and after the last it holds the end value. Tangent weights and wrap modes other than
    /// clamping are not modelled.
    /// </summary>
    [Serializable]
    public class AnimationCurve : IEquatable<AnimationCurve>
    {
        [SerializeField] private List<Keyframe> m_Keys = new List<Keyframe>();

        public AnimationCurve()
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            SetKeys(keys);
        }

        /// <summary>A copy of the keys in time order; assigning replaces them (they are sorted by time).</summary>
        public Keyframe[] keys
        {
            get { return m_Keys.ToArray(); }
            set { SetKeys(value); }
        }

        public int length
        {
            get { return m_Keys.Count; }
        }

        public Keyframe this[int index]
        {
            get { return m_Keys[index]; }
        }

        private void SetKeys(Keyframe[] keys)
        {
            m_Keys.Clear();
            if (keys != null)
            {
                m_Keys.AddRange(keys);
            }
            SortKeys();
        }

        private void SortKeys()
        {
            // Stable sort so keys with equal times keep their given order.
            Keyframe[] array = m_Keys.ToArray();
            int[] order = new int[array.Length];
            for (int i = 0; i < order.Length; i++)
            {
                order[i] = i;
            }
            Array.Sort(order, (p, q) =>
            {
                int byTime = array[p].time.CompareTo(array[q].time);
                return byTime != 0 ? byTime : p.CompareTo(q);
            });
            m_Keys.Clear();
            foreach (int i in order)
            {
                m_Keys.Add(array[i]);
            }
        }

        /// <summary>The curve's value at time.</summary>
        public float Evaluate(float time)
        {
            int count = m_Keys.Count;
            if (count == 0)
            {
                return 0f;
            }
            Keyframe first = m_Keys[0];
            if (count == 1 || time <= first.time)
            {
                return first.value;
            }
            Keyframe last = m_Keys[count - 1];
            if (time >= last.time)
            {
                return last.value;
            }

            // Binary search for the segment [lo, lo + 1] that contains time.
            int lo = 0;
            int hi = count - 1;
            while (hi - lo > 1)
            {
                int mid = (lo + hi) / 2;
                if (m_Keys[mid].time <= time)
                {
                    lo = mid;
                }
                else
                {
                    hi = mid;
                }
            }
            return EvaluateSegment(m_Keys[lo], m_Keys[hi], time);
        }

        private static float EvaluateSegment(Keyframe k0, Keyframe k1, float time)
        {
            float dt = k1.time - k0.time;
            if (dt <= 0f)
            {
                return k0.value;
            }
            float m0 = k0.outTangent;
            float m1 = k1.inTangent;
            if (float.IsInfinity(m0) || float.IsInfinity(m1) || float.IsNaN(m0) || float.IsNaN(m1))
            {
                return k0.value;
            }
            float s = (time - k0.time) / dt;
            float s2 = s * s;
            float s3 = s2 * s;
            float h00 = 2f * s3 - 3f * s2 + 1f;
            float h10 = s3 - 2f * s2 + s;
            float h01 = -2f * s3 + 3f * s2;
            float h11 = s3 - s2;
            return h00 * k0.value + h10 * dt * m0 + h01 * k1.value + h11 * dt * m1;
        }

        public bool Equals(AnimationCurve other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            if (m_Keys.Count != other.m_Keys.Count)
            {
                return false;
            }
            for (int i = 0; i < m_Keys.Count; i++)
            {
                if (!m_Keys[i].Equals(other.m_Keys[i]))
                {
                    return false;
                }
            }
            return true;
        }

        public override bool Equals(object o)
        {
            return Equals(o as AnimationCurve);
        }

        public override int GetHashCode()
        {
            int hash = 17;
            foreach (Keyframe key in m_Keys)
            {
                hash = hash * 31 + key.GetHashCode();
            }
            return hash;
        }
    }
}
