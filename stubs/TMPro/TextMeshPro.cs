// Stand-in for TextMesh Pro's UI text: TMP_Text keeps its text and font size (colour comes from Graphic); nothing is drawn.
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [UnityEngine.SerializeField] protected string m_text = "";
        [UnityEngine.SerializeField] protected float m_fontSize = 36f;

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value; }
        }

        public float fontSize
        {
            get { return m_fontSize; }
            set { m_fontSize = value; }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
