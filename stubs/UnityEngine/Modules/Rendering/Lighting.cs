// Stand-in for UnityEngine Light, RenderSettings, Graphics: keep what is set; nothing is lit or drawn.
namespace UnityEngine
{
    public sealed class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public sealed class RenderSettings : Object
    {
        public static Color ambientSkyColor { get; set; } = new Color(0.212f, 0.227f, 0.259f, 1f);
        public static Color ambientEquatorColor { get; set; } = new Color(0.114f, 0.125f, 0.133f, 1f);
        public static Color ambientGroundColor { get; set; } = new Color(0.047f, 0.043f, 0.035f, 1f);
    }

    public sealed class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat = null, int pass = -1) { }
    }
}
