// Stand-in for Unity's ContentSizeFitter (UnityEngine.UI), vertical fit only: with PreferredSize the
// object's height follows what its layout laid out, from its top edge down to the lowest edge of its
// active children, as a scrolled list's content grows with its items (the top stays put for a top
// pivot). Unity fits in the layout rebuild; here each frame's Update does it.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained = 0, MinSize = 1, PreferredSize = 2 }

        [SerializeField] private FitMode m_VerticalFit = FitMode.Unconstrained;

        public FitMode verticalFit { get { return m_VerticalFit; } set { m_VerticalFit = value; } }

        private void Update()
        {
            RectTransform rt = transform as RectTransform;
            if (m_VerticalFit != FitMode.PreferredSize || rt == null) return;
            float top = rt.rect.yMax, bottom = top;
            foreach (Transform c in transform)
                if (c.gameObject.activeSelf && c is RectTransform r)
                    bottom = Mathf.Min(bottom, r.localPosition.y + r.rect.yMin * r.localScale.y);
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, top - bottom);
        }
    }
}
