// Stand-in for the Unity engine: LayerMask, a bit per layer; only Unity's built-in layers have names here.
namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] _builtInLayers = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

        private int _mask;

        public static implicit operator int(LayerMask mask)
        {
            return mask._mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            var mask = new LayerMask();
            mask._mask = intVal;
            return mask;
        }

        /// <summary>
        /// User-defined layers give -1 here, while Unity returns their index.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            for (var i = 0; i < _builtInLayers.Length; i++)
            {
                if (_builtInLayers[i] != null && _builtInLayers[i] == layerName)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
