// Stand-in for the Unity engine's LayerMask: a 32-bit layer mask, plus the table of layer names, which a host can set.
// The table starts with Unity's built-in layers (Default, TransparentFX, Ignore Raycast, Water, UI).
namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] s_names = new string[32];

        static LayerMask()
        {
            s_names[0] = "Default";
            s_names[1] = "TransparentFX";
            s_names[2] = "Ignore Raycast";
            s_names[4] = "Water";
            s_names[5] = "UI";
        }

        private int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        // Host-facing: names layer 0..31 (null or empty clears it).
        public static void SetLayerName(int layer, string layerName)
        {
            s_names[layer] = string.IsNullOrEmpty(layerName) ? null : layerName;
        }

        // -1 when no layer has the name.
        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < 32; i++)
            {
                if (s_names[i] != null && s_names[i] == layerName) return i;
            }
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
