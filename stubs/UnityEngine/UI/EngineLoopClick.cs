// Stand-in for a touch through Unity's EventSystem on a UI object: EngineLoop.Click delivers
// PointerDown, PointerUp and PointerClick to the touched object's handlers (EventTrigger entries,
// Toggle, Button), as a tap would.
using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static partial class EngineLoop
    {
        private static readonly EventTriggerType[] TouchEvents =
            { EventTriggerType.PointerDown, EventTriggerType.PointerUp, EventTriggerType.PointerClick };

        // As the EventSystem does, the touch goes to the nearest object from go upward that handles
        // pointer events (an enabled EventTrigger or Selectable); its components get each event in order.
        public static void Click(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return;
            GameObject target = null;
            for (Transform t = go.transform; t != null && target == null; t = t.parent)
            {
                foreach (var c in t.gameObject.GetComponents<MonoBehaviour>())
                    if ((c is EventTrigger || c is Selectable) && c.isActiveAndEnabled) { target = t.gameObject; break; }
            }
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
