// Stand-in for UnityEngine.UI.ScrollRect: drags move the content by the pointer's travel (screen units, no inertia or elasticity); normalized positions are computed from the content and view rects.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField] RectTransform m_Content;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;

        Vector2 m_PointerStartCursor;
        Vector2 m_ContentStartPosition;
        bool m_Dragging;

        public RectTransform content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        public bool horizontal
        {
            get { return m_Horizontal; }
            set { m_Horizontal = value; }
        }

        /// <summary>
        /// This is always the object's own rect here; Unity uses the assigned viewport and falls
        /// back to this rect only when no viewport is set.
        /// </summary>
        RectTransform viewRect
        {
            get { return (RectTransform)transform; }
        }

        public float horizontalNormalizedPosition
        {
            get { return GetNormalizedPosition(0); }
            set { SetNormalizedPosition(value, 0); }
        }

        public float verticalNormalizedPosition
        {
            get { return GetNormalizedPosition(1); }
            set { SetNormalizedPosition(value, 1); }
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null)
                return;
            m_PointerStartCursor = eventData.position;
            m_ContentStartPosition = m_Content.anchoredPosition;
            m_Dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive())
                return;
            // The pointer's travel is added in screen pixels. Unity first converts it into the
            // view's local space, so with a canvas scale of 2 a 100-pixel drag moves the content
            // 50 units in Unity and 100 here. Unity's default Elastic movement also limits
            // overshoot past the content's edges, which never happens here.
            SetContentAnchoredPosition(m_ContentStartPosition + (eventData.position - m_PointerStartCursor));
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;
            m_Dragging = false;
        }

        protected virtual void SetContentAnchoredPosition(Vector2 position)
        {
            if (!m_Horizontal)
                position.x = m_Content.anchoredPosition.x;
            if (!m_Vertical)
                position.y = m_Content.anchoredPosition.y;
            m_Content.anchoredPosition = position;
        }

        // The content's corners in the view's space, grown to at least the view's size around the content's pivot.
        void GetBounds(int axis, out float viewMin, out float viewSize, out float contentMin, out float contentSize)
        {
            Rect view = viewRect.rect;
            viewMin = view.min[axis];
            viewSize = view.size[axis];

            var corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            float min = float.MaxValue, max = float.MinValue;
            foreach (Vector3 corner in corners)
            {
                float v = viewRect.InverseTransformPoint(corner)[axis];
                min = Mathf.Min(min, v);
                max = Mathf.Max(max, v);
            }
            contentMin = min;
            contentSize = max - min;
            if (contentSize < viewSize)
            {
                contentMin -= (viewSize - contentSize) * m_Content.pivot[axis];
                contentSize = viewSize;
            }
        }

        float GetNormalizedPosition(int axis)
        {
            if (m_Content == null)
                return 0f;
            GetBounds(axis, out float viewMin, out float viewSize, out float contentMin, out float contentSize);
            if (contentSize <= viewSize || Mathf.Approximately(contentSize, viewSize))
                return viewMin > contentMin ? 1f : 0f;
            return (viewMin - contentMin) / (contentSize - viewSize);
        }

        void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null)
                return;
            GetBounds(axis, out float viewMin, out float viewSize, out float contentMin, out float contentSize);
            float newContentMin = viewMin - value * (contentSize - viewSize);
            Vector2 anchored = m_Content.anchoredPosition;
            float newAnchored = anchored[axis] + newContentMin - contentMin;
            if (Mathf.Abs(anchored[axis] - newAnchored) > 0.01f)
            {
                anchored[axis] = newAnchored;
                m_Content.anchoredPosition = anchored;
            }
        }
    }
}
