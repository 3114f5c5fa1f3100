// Stand-in for UnityEngine.GUITexture: a legacy screen image component; nothing is drawn.
namespace UnityEngine
{
    public sealed class GUITexture : Behaviour { }
}
