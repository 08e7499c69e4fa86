// Stand-in for the Unity engine's UnityEngine.LayerMask, computed for real.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        private int m_Mask;

        // Unity's built-in layers; any other name gets the next free user layer (8..31) the first
        // time it is asked for, and keeps it for the rest of the run. -1 once all 32 are taken.
        private static readonly object s_Lock = new object();
        private static readonly string[] s_Names = new string[32];
        private static readonly Dictionary<string, int> s_Layers = CreateBuiltins();

        private static Dictionary<string, int> CreateBuiltins()
        {
            Dictionary<string, int> d = new Dictionary<string, int>(StringComparer.Ordinal);
            string[] builtins = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
            for (int i = 0; i < builtins.Length; i++)
            {
                if (builtins[i] == null) continue;
                d[builtins[i]] = i;
                s_Names[i] = builtins[i];
            }
            return d;
        }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            lock (s_Lock)
            {
                int layer;
                if (s_Layers.TryGetValue(layerName, out layer)) return layer;
                for (int i = 8; i < 32; i++)
                {
                    if (s_Names[i] == null)
                    {
                        s_Names[i] = layerName;
                        s_Layers[layerName] = i;
                        return i;
                    }
                }
                return -1;
            }
        }

        public override string ToString() { return m_Mask.ToString(); }
    }
}
