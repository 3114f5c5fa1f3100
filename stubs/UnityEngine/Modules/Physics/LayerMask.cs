// Stand-in for UnityEngine.LayerMask: Unity's built-in layer names 0..5; any other name gets a stable index from 8 up.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] _names = new string[32];
        private static readonly Dictionary<string, int> _layers = new Dictionary<string, int>();
        private static int _nextLayer = 8;

        static LayerMask()
        {
            Name(0, "Default");
            Name(1, "TransparentFX");
            Name(2, "Ignore Raycast");
            Name(4, "Water");
            Name(5, "UI");
        }

        private static void Name(int layer, string name)
        {
            _names[layer] = name;
            _layers[name] = layer;
        }

        // -1 for an empty name or when all 32 layers are taken.
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            lock (_layers)
            {
                if (_layers.TryGetValue(layerName, out int layer)) return layer;
                // An unknown name takes the next free layer from 8 here, while Unity's NameToLayer
                // returns -1 for any name the project has not set up.
                if (_nextLayer > 31) return -1;
                layer = _nextLayer++;
                Name(layer, layerName);
                return layer;
            }
        }

        public static string LayerToName(int layer)
        {
            if (layer < 0 || layer > 31) return "";
            lock (_layers) return _names[layer] ?? "";
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            if (layerNames == null) return mask;
            foreach (var name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
