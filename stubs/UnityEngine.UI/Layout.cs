// Stand-in for UnityEngine.UI's ScrollRect, RectMask2D and LayoutRebuilder: no rendering, layout calls do nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
        public RectTransform viewport;
        float h, v;

        public float horizontalNormalizedPosition { get => h; set { h = Mathf.Clamp01(value); Scroll(true, h); } }
        public float verticalNormalizedPosition { get => v; set { v = Mathf.Clamp01(value); Scroll(false, v); } }

        // Moves the content so that 0 shows its left/bottom edge in the viewport and 1 its right/top edge.
        void Scroll(bool x, float n)
        {
            RectTransform view = viewport != null ? viewport : transform as RectTransform;
            if (content == null || view == null) return;
            Vector3[] c = new Vector3[4], w = new Vector3[4];
            content.GetWorldCorners(c);
            view.GetWorldCorners(w);
            float cMin = x ? c[0].x : c[0].y, cMax = x ? c[2].x : c[2].y, wMin = x ? w[0].x : w[0].y, wMax = x ? w[2].x : w[2].y;
            float hidden = (cMax - cMin) - (wMax - wMin);
            if (hidden <= 0f) return;
            float shift = wMin - n * hidden - cMin;
            Vector2 p = content.anchoredPosition;
            if (x) p.x += shift; else p.y += shift;
            content.anchoredPosition = p;
        }
    }

    public class RectMask2D : UIBehaviour { }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// Does nothing in this stub, unlike Unity, which at once rebuilds the layout groups and
        /// content size fitters under the root.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
