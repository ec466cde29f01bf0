// Stand-in for Unity's serialization rules (which fields are serialized) and Instantiate's cloning of objects and trees.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
#pragma warning disable SYSLIB0050
namespace UnityEngine
{
    internal static class Serial
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

        internal static bool IsStandIn(Type t) => t.Assembly == typeof(Object).Assembly;

        internal static Type Element(Type t) =>
            t.IsArray && t.GetArrayRank() == 1 ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        internal static bool Serializable(Type t, bool inList = false)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer) return false;
            var e = Element(t);
            if (e != null) return !inList && Serializable(e, true);
            if (t.IsAbstract || t.IsInterface || t.ContainsGenericParameters) return false;
            return ((t.Attributes & TypeAttributes.Serializable) != 0 && !(t.Namespace ?? "").StartsWith("System") || IsStandIn(t)) && !typeof(IDictionary).IsAssignableFrom(t);
        }

        internal static FieldInfo[] Fields(Type t)
        {
            if (fieldCache.TryGetValue(t, out var r)) return r;
            var l = new List<FieldInfo>();
            var chain = new List<Type>();
            for (var x = t; x != null && x != typeof(object) && x != typeof(Object); x = x.BaseType) chain.Insert(0, x);
            foreach (var x in chain)
                foreach (var f in x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || !Serializable(f.FieldType)) continue;
                    bool standIn = IsStandIn(x) && !t.IsValueType;
                    if (standIn || (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsInitOnly) l.Add(f);
                }
            return fieldCache[t] = l.ToArray();
        }

        internal static Type FindType(string name)
        {
            if (name == null) return null;
            lock (typeCache)
            {
                if (typeCache.TryGetValue(name, out var t)) return t;
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies()) if ((t = a.GetType(name)) != null) break;
                if (t == null)
                    foreach (var a in AppDomain.CurrentDomain.GetAssemblies().OrderBy(x => x.GetName().Name.StartsWith("System") || x.GetName().Name.StartsWith("Microsoft")))
                    {
                        Type[] ts;
                        try { ts = a.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types; }
                        foreach (var x in ts) if (x != null && (x.Name == name || x.FullName?.Replace('+', '.') == name)) { t = x; break; }
                        if (t != null) break;
                    }
                if (t != null) typeCache[name] = t;
                return t;
            }
        }

        internal static object New(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        internal static object Copy(object v, Func<Object, Object> map, int depth)
        {
            // A null nested instance of a plain serializable class stays null in this stub's
            // clone, while Unity, which has no null for such classes, gives the clone a fresh
            // instance with default values.
            if (v == null || depth > 10) return null;
            // Copies keep the value's runtime type, so a subclass instance in a field declared as
            // its base class stays a subclass in the clone; Unity's plain serialization (without
            // SerializeReference) stores only the declared type, so the clone holds an instance of
            // the base class.
            var t = v.GetType();
            if (v is Object o) return map(o);
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (v is Delegate) return null;
            if (t.IsArray)
            {
                var a = (Array)v;
                var n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
                return n;
            }
            if (v is IList list && t.IsGenericType)
            {
                var n = (IList)Activator.CreateInstance(t);
                foreach (var x in list) n.Add(Copy(x, map, depth + 1));
                return n;
            }
            var c = New(t);
            CopyFields(v, c, map, depth + 1);
            return c;
        }

        internal static void CopyFields(object src, object dst, Func<Object, Object> map, int depth = 0)
        {
            foreach (var f in Fields(src.GetType()))
            {
                var ft = f.FieldType;
                if (typeof(Delegate).IsAssignableFrom(ft) || Element(ft) is Type e && typeof(Delegate).IsAssignableFrom(e)) continue;
                f.SetValue(dst, Copy(f.GetValue(src), map, depth));
            }
        }
    }

    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.go;
            var map = new Dictionary<Object, Object>();
            Object Map(Object o) => o != null && map.TryGetValue(o, out var c) ? c : o;
            if (src == null)
            {
                var so = (Object)Serial.New(original.GetType());
                map[original] = so;
                Serial.CopyFields(original, so, Map);
                so.name = original.name + "(Clone)";
                if (so is ISerializationCallbackReceiver r) r.OnAfterDeserialize();
                if (so is ScriptableObject s) Engine.Wake(s);
                return so;
            }
            GameObject root;
            Engine.detached++;
            try
            {
                root = Make(src, map);
                foreach (var kv in map)
                    if (kv.Key is Component oc && !(oc is Transform))
                    {
                        if (oc is ISerializationCallbackReceiver r0) r0.OnBeforeSerialize();
                        Serial.CopyFields(oc, kv.Value, Map);
                    }
            }
            finally { Engine.detached--; }
            root.name = src.name + "(Clone)";
            if (parent != null) { root.tr.parentT = parent; parent.kids.Add(root.tr); }
            if (pos is Vector3 p) { root.tr.position = p; root.tr.rotation = rot ?? Quaternion.identity; }
            else if (worldStays || parent == null) { root.tr.position = src.tr.position; root.tr.rotation = src.tr.rotation; }
            foreach (var v in map.Values) if (v is ISerializationCallbackReceiver r1) r1.OnAfterDeserialize();
            if (parent == null || parent.go.inScene) { Engine.Register(root); Engine.Refresh(root); }
            return Map(original);
        }

        static GameObject Make(GameObject src, Dictionary<Object, Object> map)
        {
            var n = new GameObject(src.name) { selfActive = src.selfActive, tag = src.tag };
            if (src.tr is RectTransform) n.MakeRect();
            n.tr.CopyLocal(src.tr);
            map[src] = n; map[src.tr] = n.tr;
            foreach (var c in src.comps)
            {
                if (c is Transform || c.gone) continue;
                var nc = (Component)Serial.New(c.GetType());
                n.Attach(nc);
                if (c is Behaviour b) ((Behaviour)nc).m_enabled = b.m_enabled;
                map[c] = nc;
            }
            foreach (var k in src.tr.kids)
            {
                var kc = Make(k.go, map);
                kc.tr.parentT = n.tr; n.tr.kids.Add(kc.tr);
            }
            return n;
        }
    }
}
