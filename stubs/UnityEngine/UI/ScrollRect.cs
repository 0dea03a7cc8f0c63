// Stand-in for Unity's ScrollRect (UnityEngine.UI). The view is this object's RectTransform and the
// content its child; the normalized positions place the content's rect against the view's rect as
// Unity's do, and onValueChanged is raised at the next Update after the content moves or is resized
// (and once after enabling). A touch drag reaches it as Unity's EventSystem sends it (Input calls
// PointerPress and PointerDrag): the content follows the finger on the allowed axes, within its ends
// (MovementType Clamped); no inertia or elastic effects.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        [NonSerialized] private bool m_HasPrev;
        [NonSerialized] private Vector3 m_PrevPosition;
        [NonSerialized] private Vector2 m_PrevContentSize;
        [NonSerialized] private Vector2 m_PrevViewSize;
        [NonSerialized] private Vector2 m_PointerStart;
        [NonSerialized] private Vector3 m_ContentStart;
        private static ScrollRect s_Dragged;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }

        public ScrollRectEvent onValueChanged
        {
            get { return m_OnValueChanged ?? (m_OnValueChanged = new ScrollRectEvent()); }
            set { m_OnValueChanged = value; }
        }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set { horizontalNormalizedPosition = value.x; verticalNormalizedPosition = value.y; }
        }

        public float horizontalNormalizedPosition { get { return GetNormalized(0); } set { SetNormalized(value, 0); } }
        public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalized(value, 1); } }

        // Content and view edges on an axis in the view's local space (content is the view's child).
        private bool Bounds(int axis, out float contentMin, out float contentSize, out float viewMin, out float viewSize)
        {
            RectTransform view = GetComponent<RectTransform>();
            contentMin = contentSize = viewMin = viewSize = 0f;
            if (m_Content == null || view == null) return false;
            Rect c = m_Content.rect, v = view.rect;
            contentMin = axis == 0 ? m_Content.localPosition.x + c.xMin : m_Content.localPosition.y + c.yMin;
            contentSize = axis == 0 ? c.width : c.height;
            viewMin = axis == 0 ? v.xMin : v.yMin;
            viewSize = axis == 0 ? v.width : v.height;
            return true;
        }

        private float GetNormalized(int axis)
        {
            if (!Bounds(axis, out float cMin, out float cSize, out float vMin, out float vSize)) return 0f;
            if (cSize <= vSize) return vMin > cMin ? 1f : 0f;
            return (vMin - cMin) / (cSize - vSize);
        }

        // As Unity; content shorter than the view goes to the top (or left) edge, where Unity's
        // movement clamping would bring it.
        private void SetNormalized(float value, int axis)
        {
            if (!Bounds(axis, out float cMin, out float cSize, out float vMin, out float vSize)) return;
            float hidden = cSize - vSize;
            float newMin = hidden <= 0f ? (axis == 0 ? vMin : vMin + vSize - cSize) : vMin - value * hidden;
            Vector3 p = m_Content.localPosition;
            if (axis == 0) p.x += newMin - cMin; else p.y += newMin - cMin;
            m_Content.localPosition = p;
        }

        // At the press the drag goes to the nearest object from the topmost raycast target upward that
        // handles drags: a ScrollRect drags its content; an EventTrigger, Slider or InputField keeps it.
        internal static void PointerPress(Vector2 screen)
        {
            s_Dragged = null;
            Graphic hit = EngineLoop.RaycastUI(screen);
            for (Transform t = hit == null ? null : hit.transform; t != null; t = t.parent)
                foreach (MonoBehaviour c in t.GetComponents<MonoBehaviour>())
                    if ((c is ScrollRect || c is EventTrigger || c is Slider || c is InputField) && c.isActiveAndEnabled)
                    {
                        ScrollRect s = c as ScrollRect;
                        if (s != null && s.m_Content != null)
                        {
                            s.m_PointerStart = s.Local(screen);
                            s.m_ContentStart = s.m_Content.localPosition;
                            s_Dragged = s;
                        }
                        return;
                    }
        }

        // The content moves by the finger's way since the press (in the view's units), clamped.
        internal static void PointerDrag(Vector2 screen, bool release)
        {
            ScrollRect s = s_Dragged;
            if (release) s_Dragged = null;
            if (s == null || !s.IsActive() || s.m_Content == null) return;
            Vector2 d = s.Local(screen) - s.m_PointerStart;
            Vector3 p = s.m_Content.localPosition;
            if (s.m_Horizontal) p.x = s.Clamp(0, s.m_ContentStart.x + d.x);
            if (s.m_Vertical) p.y = s.Clamp(1, s.m_ContentStart.y + d.y);
            s.m_Content.localPosition = p;
        }

        private Vector2 Local(Vector2 screen)
        {
            return transform.InverseTransformPoint(Camera.ToWorld(screen));
        }

        // The content's position on an axis kept within its ends, as Clamped movement keeps it: content
        // shorter than the view counts as view-sized about its pivot.
        private float Clamp(int axis, float pos)
        {
            Bounds(axis, out float cMin, out float cSize, out float vMin, out float vSize);
            float excess = Mathf.Max(0f, vSize - cSize);
            float min = cMin - (axis == 0 ? m_Content.localPosition.x : m_Content.localPosition.y)
                - excess * (axis == 0 ? m_Content.pivot.x : m_Content.pivot.y);
            return Mathf.Clamp(pos, vMin + vSize - cSize - excess - min, vMin - min);
        }

        protected override void OnEnable() { base.OnEnable(); m_HasPrev = false; }

        // Unity checks in LateUpdate; here the frame's Update does it.
        private void Update()
        {
            if (m_Content == null) return;
            Vector3 pos = m_Content.localPosition;
            RectTransform rt = GetComponent<RectTransform>();
            Vector2 size = m_Content.rect.size, view = rt == null ? Vector2.zero : rt.rect.size;
            if (m_HasPrev && pos == m_PrevPosition && size == m_PrevContentSize && view == m_PrevViewSize) return;
            m_HasPrev = true;
            m_PrevPosition = pos;
            m_PrevContentSize = size;
            m_PrevViewSize = view;
            onValueChanged.Invoke(normalizedPosition);
        }
    }
}
