// Stand-in for UnityEngine.UI.CanvasScaler, GraphicRaycaster and RectMask2D: keep their settings; nothing is scaled, hit or clipped.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        [SerializeField] protected Vector2 m_ReferenceResolution = new Vector2(800f, 600f);

        public Vector2 referenceResolution
        {
            get { return m_ReferenceResolution; }
            set { m_ReferenceResolution = value; }
        }
    }

    public abstract class BaseRaycaster : UIBehaviour { }

    public class GraphicRaycaster : BaseRaycaster { }

    public class RectMask2D : UIBehaviour { }
}
