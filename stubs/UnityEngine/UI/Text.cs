// Stand-in for UnityEngine.UI.Text and UnityEngine.TextGenerator: keep the text and font size; sizes are plain estimates (one fontSize per character, nothing laid out or drawn).
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = string.Empty;
        [SerializeField] int m_FontSize = 14;

        TextGenerator m_TextCache;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }

        public int fontSize
        {
            get { return m_FontSize; }
            set { m_FontSize = value; }
        }

        public TextGenerator cachedTextGenerator
        {
            get
            {
                if (m_TextCache == null)
                    m_TextCache = new TextGenerator();
                m_TextCache.Populate(m_Text);
                return m_TextCache;
            }
        }

        public virtual float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (string line in m_Text.Split('\n'))
                    longest = Mathf.Max(longest, line.Length);
                // Unity measures the laid-out glyphs with the font; this stub gives the longest
                // line's character count times fontSize.
                return longest * m_FontSize;
            }
        }
    }
}

namespace UnityEngine
{
    public sealed class TextGenerator
    {
        public int characterCountVisible { get; private set; }

        internal void Populate(string text)
        {
            characterCountVisible = text.Length;
        }
    }
}
