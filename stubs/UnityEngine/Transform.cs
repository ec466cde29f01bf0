// Stand-in for UnityEngine's Transform and RectTransform: the hierarchy and a plain 2D geometry (position = parent's position + local position).
using System;
using System.Collections;
using System.Collections.Generic;
namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentT;
        [NonSerialized] internal readonly List<Transform> kids = new List<Transform>();
        [NonSerialized] internal Vector3 lpos, lscale = Vector3.one;
        [NonSerialized] internal Quaternion lrot = Quaternion.identity;

        internal virtual void CopyLocal(Transform o) { lpos = o.lpos; lscale = o.lscale; lrot = o.lrot; }
        internal void CopyFrom(Transform o) { CopyLocal(o); parentT = o.parentT; kids.AddRange(o.kids); foreach (var k in kids) k.parentT = this; if (parentT != null) parentT.kids[parentT.kids.IndexOf(o)] = this; }

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public Transform root { get { var t = this; while (t.parentT != null) t = t.parentT; return t; } }
        public int childCount => kids.Count;
        public Transform GetChild(int index) => kids[index];
        public IEnumerator GetEnumerator() => kids.ToArray().GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentT) return;
            if (p != null && IsAncestorOf(p)) throw new InvalidOperationException("SetParent: a transform cannot be its own ancestor");
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            parentT?.kids.Remove(this);
            parentT = p;
            p?.kids.Add(this);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                var ps = p != null ? p.lossyScale : Vector3.one;
                lscale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            Engine.Reparented(go);
        }
        bool IsAncestorOf(Transform t) { for (; t != null; t = t.parentT) if (t == this) return true; return false; }
        static float Div(float a, float b) => b == 0 ? a : a / b;

        public int GetSiblingIndex() => parentT == null ? 0 : parentT.kids.IndexOf(this);
        public void SetSiblingIndex(int i)
        {
            if (parentT == null) return;
            var k = parentT.kids; k.Remove(this);
            k.Insert(Math.Max(0, Math.Min(i, k.Count)), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform found = null;
                if (part == "..") found = t.parentT;
                else foreach (var k in t.kids) if (k.go.name == part) { found = k; break; }
                if (found == null) return null;
                t = found;
            }
            return t;
        }

        public Vector3 localPosition { get => lpos; set => lpos = value; }
        public Quaternion localRotation { get => lrot; set => lrot = value; }
        public Vector3 localScale { get => lscale; set => lscale = value; }
        public Vector3 position
        {
            // World position here is only the parent's world position plus the local position,
            // unlike Unity, which also applies the parent's rotation and scale. A parent at (10,
            // 0, 0) with scale 2 and a child at local (1, 0, 0) gives (11, 0, 0) here and (12, 0,
            // 0) in Unity.
            get => parentT == null ? lpos : parentT.position + lpos;
            set => lpos = parentT == null ? value : value - parentT.position;
        }
        public Quaternion rotation
        {
            get => parentT == null ? lrot : parentT.rotation * lrot;
            set => lrot = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }
        public Vector3 lossyScale => parentT == null ? lscale : Vector3.Scale(parentT.lossyScale, lscale);
    }

    public sealed class RectTransform : Transform
    {
        [NonSerialized] Vector2 m_sizeDelta = new Vector2(100, 100), m_pivot = new Vector2(0.5f, 0.5f), m_anchorMin = new Vector2(0.5f, 0.5f), m_anchorMax = new Vector2(0.5f, 0.5f);

        internal override void CopyLocal(Transform o)
        {
            base.CopyLocal(o);
            if (o is RectTransform r) { m_sizeDelta = r.m_sizeDelta; m_pivot = r.m_pivot; m_anchorMin = r.m_anchorMin; m_anchorMax = r.m_anchorMax; }
        }
        /// <summary>
        /// This is only the local x and y, unlike Unity, where anchoredPosition is the pivot's
        /// offset from the anchor reference point.
        /// </summary>
        public Vector2 anchoredPosition { get => new Vector2(lpos.x, lpos.y); set => lpos = new Vector3(value.x, value.y, lpos.z); }
        public Vector2 sizeDelta { get => m_sizeDelta; set => m_sizeDelta = value; }
        public Vector2 pivot { get => m_pivot; set => m_pivot = value; }
        public Vector2 anchorMin { get => m_anchorMin; set => m_anchorMin = value; }
        public Vector2 anchorMax { get => m_anchorMax; set => m_anchorMax = value; }
        internal Vector2 Size
        {
            get
            {
                var ps = parentT is RectTransform pr ? pr.Size : new Vector2(Screen.width, Screen.height);
                return m_sizeDelta + Vector2.Scale(m_anchorMax - m_anchorMin, ps);
            }
        }
        public Rect rect { get { var s = Size; return new Rect(-m_pivot.x * s.x, -m_pivot.y * s.y, s.x, s.y); } }
        public void GetWorldCorners(Vector3[] corners)
        {
            Rect r = rect; Vector3 p = position, s = lossyScale;
            // Rotation is ignored here, unlike Unity, which applies the full transform to the
            // corners; the corner order (bottom-left, top-left, top-right, bottom-right) matches
            // Unity.
            corners[0] = p + new Vector3(r.xMin * s.x, r.yMin * s.y);
            corners[1] = p + new Vector3(r.xMin * s.x, r.yMax * s.y);
            corners[2] = p + new Vector3(r.xMax * s.x, r.yMax * s.y);
            corners[3] = p + new Vector3(r.xMax * s.x, r.yMin * s.y);
        }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The camera is ignored and the result is always true here, unlike Unity, which
            // projects through the camera and returns false when the point cannot reach the
            // rectangle's plane.
            Vector3 p = rect.position, s = rect.lossyScale;
            localPoint = new Vector2(s.x == 0 ? 0 : (screenPoint.x - p.x) / s.x, s.y == 0 ? 0 : (screenPoint.y - p.y) / s.y);
            return true;
        }
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) => RectangleContainsScreenPoint(rect, screenPoint, null);
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var l);
            return rect.rect.Contains(l);
        }
        /// <summary>
        /// World x and y are returned unchanged for any camera here; Unity does this only for a
        /// null camera and otherwise projects through it.
        /// </summary>
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => new Vector2(worldPoint.x, worldPoint.y);
    }
}
