// Stand-in for a touch through Unity's EventSystem and GraphicRaycaster: RaycastUI finds the topmost
// raycast target at a screen point, and Click delivers PointerDown, PointerUp and
// PointerClick to the touched object's handlers (EventTrigger entries, Toggle, Button), as a tap would.
using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static partial class EngineLoop
    {
        private static readonly EventTriggerType[] TouchEvents =
            { EventTriggerType.PointerDown, EventTriggerType.PointerUp, EventTriggerType.PointerClick };

        // The topmost shown Graphic at a screen point whose raycastTarget is on, as the GraphicRaycaster
        // finds it: later in the hierarchy is drawn over earlier; an enabled Mask clips what it holds.
        // Nothing is hit off the screen.
        public static Graphic RaycastUI(Vector2 screen)
        {
            if (screen.x < 0f || screen.x > Screen.width || screen.y < 0f || screen.y > Screen.height) return null;
            Vector3 world = Camera.ToWorld(screen);
            Graphic top = null;
            foreach (GameObject root in roots.ToArray()) Hit(root.transform, world, ref top);
            return top;
        }

        static void Hit(Transform t, Vector3 world, ref Graphic top)
        {
            if (t.gameObject.destroyed || !t.gameObject.activeSelf) return;
            Mask mask = t.GetComponent<Mask>();
            if (mask != null && mask.enabled && !Inside(t, world)) return;
            Graphic g = t.GetComponent<Graphic>();
            if (g != null && g.enabled && g.raycastTarget && Inside(t, world)) top = g;
            foreach (Transform c in t) Hit(c, world, ref top);
        }

        static bool Inside(Transform t, Vector3 world)
        {
            Vector3 s = t.lossyScale;
            RectTransform rt = t as RectTransform;
            if (rt == null || Mathf.Abs(s.x) < 1e-4f || Mathf.Abs(s.y) < 1e-4f) return false;
            Vector3 p = t.InverseTransformPoint(world);
            Rect r = rt.rect;
            return p.x >= r.xMin && p.x <= r.xMax && p.y >= r.yMin && p.y <= r.yMax;
        }

        // The nearest object from go upward that handles pointer events (an enabled EventTrigger or
        // Selectable), as the EventSystem picks it; null when none does.
        public static GameObject Handler(GameObject go)
        {
            for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
            {
                foreach (var c in t.gameObject.GetComponents<MonoBehaviour>())
                    if ((c is EventTrigger || c is Selectable) && c.isActiveAndEnabled) return t.gameObject;
            }
            return null;
        }

        // The touch goes to the handler of go (see Handler); its components get each event in order.
        public static void Click(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return;
            GameObject target = Handler(go);
            if (target == null) return;
            var data = new BaseEventData();
            foreach (var id in TouchEvents)
            {
                foreach (var c in target.GetComponents<MonoBehaviour>())
                {
                    if (c == null || !c.isActiveAndEnabled) continue;
                    try
                    {
                        if (c is EventTrigger trigger) trigger.Execute(id, data);
                        else if (id != EventTriggerType.PointerClick) continue;
                        else if (c is Toggle toggle) toggle.Press();
                        else if (c is Button button) button.Press();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }
    }
}
