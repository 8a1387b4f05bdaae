// Stand-in for Unity's LayerMask (engine host, not rebuilt): layer bit masks and the project's layer name table.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        int m_Mask;

        // Built-in layers 0-5 plus the game's own layers (8 and 10 are the numbers src hard-codes for LevelScene and Terrain,
        // 9 for FishingScene, 12 the hole layer HoleTextController raycasts against).
        static readonly string[] s_names = new string[32];
        static LayerMask()
        {
            s_names[0] = "Default"; s_names[1] = "TransparentFX"; s_names[2] = "Ignore Raycast"; s_names[4] = "Water"; s_names[5] = "UI";
            s_names[8] = "LevelScene"; s_names[9] = "FishingScene"; s_names[10] = "Terrain"; s_names[11] = "Outline"; s_names[12] = "Holes";
            s_names[13] = "VRDrillHandle";
        }

        public int value { get => m_Mask; set => m_Mask = value; }

        public static implicit operator int(LayerMask m) => m.m_Mask;
        public static implicit operator LayerMask(int i) => new LayerMask { m_Mask = i };

        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? s_names[layer] ?? "" : "";
        public static int NameToLayer(string name) => name == null ? -1 : Array.IndexOf(s_names, name);
        public static int GetMask(params string[] names)
        {
            int m = 0;
            foreach (var n in names) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
    }
}
