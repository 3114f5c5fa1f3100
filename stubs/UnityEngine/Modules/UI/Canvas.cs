// Stand-in for UnityEngine Canvas, RenderMode, CanvasGroup, SortingLayer: keep what is set; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public bool overrideSorting { get; set; }
        public int sortingLayerID { get; set; }

        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public struct SortingLayer
    {
        private static readonly Dictionary<string, int> _ids = new Dictionary<string, int> { { "Default", 0 } };

        // "Default" is 0; any other name gets its own id the first time it is asked for.
        public static int NameToID(string name)
        {
            lock (_ids)
            {
                if (!_ids.TryGetValue(name ?? "", out int id))
                {
                    id = _ids.Count;
                    _ids[name ?? ""] = id;
                }
                return id;
            }
        }
    }
}
