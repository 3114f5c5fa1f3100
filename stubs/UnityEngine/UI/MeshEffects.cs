// Stand-in for UnityEngine.UI.BaseMeshEffect and Shadow: ModifyMesh edits a VertexHelper (Shadow adds offset, tinted copies); nothing is drawn.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class BaseMeshEffect : UIBehaviour
    {
        public abstract void ModifyMesh(VertexHelper vh);
    }

    public class Shadow : BaseMeshEffect
    {
        [SerializeField] Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
        [SerializeField] Vector2 m_EffectDistance = new Vector2(1f, -1f);
        [SerializeField] bool m_UseGraphicAlpha = true;

        public Color effectColor
        {
            get { return m_EffectColor; }
            set { m_EffectColor = value; }
        }

        public Vector2 effectDistance
        {
            get { return m_EffectDistance; }
            set { m_EffectDistance = value; }
        }

        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive())
                return;
            var original = new List<UIVertex>();
            vh.GetUIVertexStream(original);
            var output = new List<UIVertex>(original.Count * 2);
            foreach (UIVertex v in original)
            {
                UIVertex shadow = v;
                shadow.position += new Vector3(m_EffectDistance.x, m_EffectDistance.y, 0f);
                Color32 c = m_EffectColor;
                if (m_UseGraphicAlpha)
                    c.a = (byte)(c.a * v.color.a / 255);
                shadow.color = c;
                output.Add(shadow);
            }
            output.AddRange(original);
            vh.Clear();
            vh.AddUIVertexTriangleStream(output);
        }
    }
}
