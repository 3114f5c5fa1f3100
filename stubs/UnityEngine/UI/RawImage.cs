// Stand-in for UnityEngine.UI.RawImage: keeps its texture; SetNativeSize sizes the rect to the texture; nothing is drawn.
namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
        // Usually set at run time (None until then), so it gets no placeholder.
        Texture m_Texture;

        public Texture texture
        {
            get { return m_Texture; }
            set { m_Texture = value; }
        }

        public void SetNativeSize()
        {
            if (m_Texture == null)
                return;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(m_Texture.width, m_Texture.height);
        }
    }
}
