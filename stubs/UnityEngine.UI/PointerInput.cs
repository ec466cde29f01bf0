// Stand-in for Unity's input module (a host control API, like PlayerLoop): clicks and drags sent to the handlers of an object, as the EventSystem does.
using System;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public static class PointerInput
    {
        public static int DragSteps = 10;

        // Down/Up go to the nearest object (self or parent) with a down handler, Click to the nearest with a click handler.
        public static bool Click(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return false;
            Vector2 p = go.transform.position;
            var d = new PointerEventData(EventSystem.current) { position = p, pressPosition = p };
            GameObject press = Target<IPointerDownHandler>(go);
            bool took = Send<IPointerDownHandler>(press, h => h.OnPointerDown(d));
            took |= Send<IPointerUpHandler>(press ?? Target<IPointerUpHandler>(go), h => h.OnPointerUp(d));
            took |= Send<IPointerClickHandler>(Target<IPointerClickHandler>(go), h => h.OnPointerClick(d));
            return took;
        }

        // Begin, DragSteps drag steps moving by (dx,dy) in all, End: sent to the nearest object with a drag handler.
        public static void Drag(GameObject go, float dx, float dy)
        {
            if (go == null || !go.activeInHierarchy) return;
            GameObject t = Target<IDragHandler>(go) ?? Target<IBeginDragHandler>(go);
            if (t == null) return;
            Vector2 p = go.transform.position, step = new Vector2(dx / DragSteps, dy / DragSteps);
            var d = new PointerEventData(EventSystem.current) { position = p, pressPosition = p };
            Send<IBeginDragHandler>(t, h => h.OnBeginDrag(d));
            for (int i = 0; i < DragSteps; i++)
            {
                d.position += step; d.delta = step;
                Send<IDragHandler>(t, h => h.OnDrag(d));
            }
            d.delta = Vector2.zero;
            Send<IEndDragHandler>(t, h => h.OnEndDrag(d));
        }

        /// <summary>
        /// A Selectable that is not interactable gets no events here, while Unity's ExecuteEvents
        /// sends to any active, enabled Behaviour.
        /// </summary>
        static bool Listens(Component c) =>
            c != null && !(c is Behaviour b && !b.enabled) && !(c is Selectable s && !s.IsInteractable());

        static GameObject Target<T>(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
                foreach (var c in t.gameObject.GetComponents<Component>())
                    if (c is T && !(c is Behaviour b && !b.enabled)) return t.gameObject;
            return null;
        }

        // Each handler's exception is logged and the others still run, as Unity's ExecuteEvents does.
        static bool Send<T>(GameObject go, Action<T> f)
        {
            if (go == null) return false;
            bool any = false;
            foreach (var c in go.GetComponents<Component>())
            {
                if (!(c is T h) || !Listens(c)) continue;
                any = true;
                try { f(h); } catch (Exception e) { Debug.LogException(e); }
            }
            return any;
        }
    }
}
