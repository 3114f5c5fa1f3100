// Stand-in for UnityEngine.UI.Graphic and MaskableGraphic: keep colour, material and raycast flag; the mesh is built on request; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        static Material s_DefaultUI;

        // Left unset in Unity (None means the default UI material), so it gets no placeholder.
        protected Material m_Material;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;

        RectTransform m_RectTransform;

        public static Material defaultGraphicMaterial
        {
            get
            {
                if (s_DefaultUI == null)
                    s_DefaultUI = new Material((Shader)null) { name = "Default UI Material" };
                return s_DefaultUI;
            }
        }

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        public RectTransform rectTransform
        {
            get
            {
                if (m_RectTransform == null)
                    m_RectTransform = GetComponent<RectTransform>();
                return m_RectTransform;
            }
        }

        public virtual Material material
        {
            get { return m_Material != null ? m_Material : defaultGraphicMaterial; }
            set { m_Material = value; }
        }

        /// <summary>
        /// These are empty here, so OnPopulateMesh never runs from them; Unity queues the graphic
        /// for a canvas rebuild.
        /// </summary>
        public virtual void SetMaterialDirty() { }

        public virtual void SetVerticesDirty() { }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            Rect r = rectTransform.rect;
            Color32 color32 = color;
            vh.Clear();
            vh.AddVert(new Vector3(r.xMin, r.yMin), color32, new Vector4(0f, 0f));
            vh.AddVert(new Vector3(r.xMin, r.yMax), color32, new Vector4(0f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMax), color32, new Vector4(1f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMin), color32, new Vector4(1f, 0f));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
