// Stand-in for the name-to-number tables of Unity's Animator.StringToHash (a CRC-32 of the name) and Shader.PropertyToID (a stable id per name).
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    internal static class NameHashing
    {
        static readonly object gate = new object();
        static readonly uint[] crcTable = BuildCrcTable();
        static readonly Dictionary<string, int> hashes = new Dictionary<string, int>();
        static readonly Dictionary<int, string> hashNames = new Dictionary<int, string>();
        static readonly Dictionary<string, int> propertyIds = new Dictionary<string, int>();

        static uint[] BuildCrcTable()
        {
            var table = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint c = i;
                for (int k = 0; k < 8; k++)
                    c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                table[i] = c;
            }
            return table;
        }

        /// <summary>The CRC-32 of the UTF-8 bytes of the name, as a signed int; the same name always gives the same number.</summary>
        internal static int Hash(string name)
        {
            if (name == null) name = string.Empty;
            lock (gate)
            {
                int found;
                if (hashes.TryGetValue(name, out found)) return found;
                uint crc = 0xFFFFFFFFu;
                foreach (var b in Encoding.UTF8.GetBytes(name))
                    crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
                int hash = unchecked((int)(crc ^ 0xFFFFFFFFu));
                hashes[name] = hash;
                if (!hashNames.ContainsKey(hash)) hashNames[hash] = name;
                return hash;
            }
        }

        /// <summary>The name a hash was made from, when this process made it; null otherwise.</summary>
        internal static string NameOfHash(int hash)
        {
            lock (gate)
            {
                string name;
                return hashNames.TryGetValue(hash, out name) ? name : null;
            }
        }

        /// <summary>A stable id per property name, counted from 1 in the order names are first seen.</summary>
        internal static int PropertyId(string name)
        {
            if (name == null) name = string.Empty;
            lock (gate)
            {
                int id;
                if (propertyIds.TryGetValue(name, out id)) return id;
                id = propertyIds.Count + 1;
                propertyIds[name] = id;
                return id;
            }
        }
    }
}
