// Stand-in for Unity's LayerMask (UnityEngine): 32-bit layer bit mask.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Bit mask over the 32 layers (bit n set = layer n included); converts implicitly to and
    /// from int.
    /// </summary>
    [Serializable]
    public struct LayerMask
    {
        private int m_Mask;

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask.m_Mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }
    }
}
