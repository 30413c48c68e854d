// Stand-in for UnityEngine.LayerMask: a bit mask, converted to and from int; Unity's built-in layers and the layers
// the scripts name.
namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] layers = new string[32];

        static LayerMask()
        {
            layers[0] = "Default";
            layers[1] = "TransparentFX";
            layers[2] = "Ignore Raycast";
            layers[4] = "Water";
            layers[5] = "UI";
            layers[8] = "Blitting";
            layers[9] = "Enemy3D";
            layers[10] = "Crates";
            layers[11] = "Player";
            layers[12] = "MuzzleFlash";
        }

        private int mask;

        public static implicit operator int(LayerMask mask)
        {
            return mask.mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask m;
            m.mask = intVal;
            return m;
        }

        public static int NameToLayer(string layerName)
        {
            return string.IsNullOrEmpty(layerName) ? -1 : System.Array.IndexOf(layers, layerName);
        }

        public static int GetMask(params string[] layerNames)
        {
            int result = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0) result |= 1 << layer;
            }
            return result;
        }
    }
}
