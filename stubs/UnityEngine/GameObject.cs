// Stand-in for UnityEngine.GameObject (plain, no rendering): a node with a Transform, components, active state, tag.
using System;
using System.Collections.Generic;
namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal Transform tr;
        [NonSerialized] internal readonly List<Component> comps = new List<Component>();
        [NonSerialized] internal bool selfActive = true, inScene, keep;
        [NonSerialized] string m_tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            tr = new Transform();
            Attach(tr);
            inScene = Engine.detached == 0;
            if (inScene) Engine.objects.Add(this);
            foreach (var t in components) AddComponent(t);
        }

        public Transform transform => tr;
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted in this stub, unlike Unity, which throws when the tag is not
        /// defined in the project's tag list.
        /// </summary>
        public string tag { get => m_tag; set => m_tag = value; }
        public bool activeSelf => selfActive;
        public bool activeInHierarchy => selfActive && (tr.parentT == null || tr.parentT.go.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (selfActive == value) return;
            selfActive = value;
            Engine.Refresh(this);
        }

        internal void Attach(Component c) { c.go = this; comps.Add(c); }

        internal RectTransform MakeRect()
        {
            if (tr is RectTransform r0) return r0;
            var r = new RectTransform();
            r.CopyFrom(tr);
            r.go = this;
            comps[comps.IndexOf(tr)] = r;
            tr.gone = true;
            tr = r;
            return r;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform)) return MakeRect();
            // Gives back the existing Transform in this stub, unlike Unity, which logs an error
            // and returns null because a GameObject holds only one.
            if (type == typeof(Transform)) return tr;
            // DisallowMultipleComponent is not checked in this stub, so a second instance is
            // added, unlike Unity, which refuses and returns null.
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            foreach (RequireComponent rq in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { rq.m_Type0, rq.m_Type1, rq.m_Type2 })
                    if (t != null && GetComponent(t) == null) AddComponent(t);
            if (c is Behaviour b) Engine.Added(b);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type t)
        {
            foreach (var c in comps) if (!c.gone && t.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>() => FindAll<T>(false, true, false).ToArray();
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) { var l = FindAll<T>(true, includeInactive, true); return l.Count > 0 ? l[0] : default; }
        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
        public Component GetComponentInParent(Type t)
        {
            for (var x = tr; x != null; x = x.parentT)
                if (x.go.activeInHierarchy || !inScene) { var c = x.go.GetComponent(t); if (c != null) return c; }
            return null;
        }

        List<T> FindAll<T>(bool deep, bool includeInactive, bool firstOnly)
        {
            var l = new List<T>();
            foreach (var c in FindAll(typeof(T), deep, includeInactive, firstOnly)) l.Add((T)(object)c);
            return l;
        }
        List<Component> FindAll(Type t, bool deep, bool includeInactive, bool firstOnly)
        {
            var l = new List<Component>();
            void Walk(GameObject g)
            {
                if (deep && !includeInactive && inScene && !g.activeInHierarchy) return;
                foreach (var c in g.comps) if (!c.gone && t.IsInstanceOfType(c)) { l.Add(c); if (firstOnly) return; }
                if (deep) foreach (var k in g.tr.kids) { if (firstOnly && l.Count > 0) return; Walk(k.go); }
            }
            Walk(this);
            return l;
        }

        public static GameObject Find(string name)
        {
            if (name == null) return null;
            string first = name.TrimStart('/'), rest = null;
            int i = first.IndexOf('/');
            if (i >= 0) { rest = first.Substring(i + 1); first = first.Substring(0, i); }
            foreach (var g in Engine.objects.ToArray())
            {
                if (g.gone || !g.activeInHierarchy || g.name != first) continue;
                if (name.StartsWith("/") && g.tr.parentT != null) continue;
                if (rest == null) return g;
                var t = g.tr.Find(rest);
                if (t != null && t.go.activeInHierarchy) return t.go;
            }
            return null;
        }
    }
}
