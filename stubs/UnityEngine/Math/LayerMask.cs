// Stand-in for Unity's LayerMask (UnityEngine): 32-bit layer bit mask plus a settable layer-name table for NameToLayer/LayerToName/GetMask.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Bit mask over the 32 layers (bit n set = layer n included); converts implicitly to and
    /// from int. Layer names come from a table that starts with Unity's built-in names
    /// (Default 0, TransparentFX 1, Ignore Raycast 2, Water 4, UI 5); the host adds project
    /// layers with SetLayerName.
    /// </summary>
    [Serializable]
    public struct LayerMask
    {
        private static readonly object Gate = new object();
        private static readonly string[] LayerNames = CreateDefaultNames();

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

        private static string[] CreateDefaultNames()
        {
            string[] names = new string[32];
            for (int i = 0; i < names.Length; i++)
            {
                names[i] = "";
            }
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            return names;
        }

        /// <summary>Names layer (0..31); null or "" clears the name. Not part of Unity's API: for the host to declare project layers.</summary>
        public static void SetLayerName(int layer, string name)
        {
            if (layer < 0 || layer > 31)
            {
                throw new ArgumentOutOfRangeException("layer", "Layer index must be between 0 and 31.");
            }
            lock (Gate)
            {
                LayerNames[layer] = name ?? "";
            }
        }

        /// <summary>The name of layer, or "" when it is unnamed or out of range.</summary>
        public static string LayerToName(int layer)
        {
            if (layer < 0 || layer > 31)
            {
                return "";
            }
            lock (Gate)
            {
                return LayerNames[layer];
            }
        }

        /// <summary>The index of the layer called layerName, or -1 when no layer has that name.</summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            lock (Gate)
            {
                for (int i = 0; i < LayerNames.Length; i++)
                {
                    if (LayerNames[i] == layerName)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>Mask with the bits of all the named layers set; unknown names are skipped.</summary>
        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null)
            {
                throw new ArgumentNullException("layerNames");
            }
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }
}
