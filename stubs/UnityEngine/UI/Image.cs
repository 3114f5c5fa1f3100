// Stand-in for UnityEngine.UI.Image: keeps sprite, fill and hit-test settings; SetNativeSize sizes the rect to the sprite; nothing is drawn.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;
        [SerializeField] int m_FillOrigin;

        Sprite m_OverrideSprite;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public Sprite overrideSprite
        {
            get { return m_OverrideSprite != null ? m_OverrideSprite : sprite; }
            set { m_OverrideSprite = value; }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }

        public int fillOrigin
        {
            get { return m_FillOrigin; }
            set { m_FillOrigin = value; }
        }

        public float alphaHitTestMinimumThreshold { get; set; }

        public void SetNativeSize()
        {
            Sprite active = overrideSprite;
            if (active == null)
                return;
            // The canvas's reference pixels per unit is fixed at 100 here, Unity's default, where
            // Unity reads it from the canvas. For example, a 200-pixel-wide sprite at 200 pixels
            // per unit gets width 100.
            float unitsPerPixel = 100f / active.pixelsPerUnit;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(active.rect.width * unitsPerPixel, active.rect.height * unitsPerPixel);
        }
    }
}
