// Stand-in for Unity's asset deserialization: builds prefabs and ScriptableObjects from the JSON asset format, filling fields by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
namespace UnityEngine
{
    internal sealed class AssetReader
    {
        readonly Dictionary<string, Object> ids = new Dictionary<string, Object>();
        readonly Dictionary<JsonNode, Object> made = new Dictionary<JsonNode, Object>(ReferenceEqualityComparer.Instance);
        readonly List<(object obj, JsonObject def)> fills = new List<(object, JsonObject)>();
        readonly List<ISerializationCallbackReceiver> receivers = new List<ISerializationCallbackReceiver>();
        GameObject root;

        // 'early' receives the new asset before its references are resolved (assets that refer to each other).
        internal static GameObject ReadPrefab(string text, string name, Action<Object> early)
        {
            var r = new AssetReader();
            Engine.detached++;
            try
            {
                r.root = r.Node((JsonObject)JsonNode.Parse(text), null);
                r.root.name = name;
            }
            finally { Engine.detached--; }
            early(r.root);
            r.Finish();
            return r.root;
        }

        internal static ScriptableObject ReadAsset(string text, Type wanted, string name, Action<Object> early)
        {
            var r = new AssetReader();
            var def = (JsonObject)JsonNode.Parse(text);
            var t = Serial.FindType((string)def["$type"]) ?? wanted;
            if (!typeof(ScriptableObject).IsAssignableFrom(t) || t.IsAbstract) throw new InvalidOperationException("Asset of unknown type: " + def["$type"]);
            var so = (ScriptableObject)r.Make(def, t);
            so.name = name;
            early(so);
            r.Finish();
            return so;
        }

        internal static void Overwrite(string json, object target)
        {
            var r = new AssetReader();
            r.FillObject(target, (JsonObject)JsonNode.Parse(json));
            foreach (var c in r.receivers) c.OnAfterDeserialize();
        }

        Object Make(JsonObject def, Type t)
        {
            var o = (Object)Serial.New(t);
            made[def] = o;
            if ((string)def["$id"] is string id) ids[id] = o;
            fills.Add((o, def));
            return o;
        }

        GameObject Node(JsonObject n, Transform parent)
        {
            var g = new GameObject((string)n["name"] ?? "GameObject");
            if (n["active"] is JsonNode a) g.selfActive = (bool)a;
            if ((string)n["tag"] is string tag) g.tag = tag;
            if ((string)n["$id"] is string id) ids[id] = g;
            if (parent != null) { g.tr.parentT = parent; parent.kids.Add(g.tr); }
            if (n["components"] is JsonArray cs)
                foreach (JsonObject def in cs)
                {
                    var t = Serial.FindType((string)def["$type"]);
                    if (t == null || !typeof(Component).IsAssignableFrom(t)) { Debug.LogWarning("Prefab component of unknown type: " + def["$type"]); continue; }
                    Component c;
                    if (t == typeof(RectTransform)) c = g.MakeRect();
                    else if (t == typeof(Transform)) c = g.tr;
                    else { c = (Component)Serial.New(t); g.Attach(c); }
                    made[def] = c;
                    if ((string)def["$id"] is string cid) ids[cid] = c;
                    fills.Add((c, def));
                }
            foreach (var c in g.comps.ToArray())
                foreach (RequireComponent rq in c.GetType().GetCustomAttributes(typeof(RequireComponent), true))
                    foreach (var t in new[] { rq.m_Type0, rq.m_Type1, rq.m_Type2 })
                        if (t != null && g.GetComponent(t) == null) g.AddComponent(t);
            if (n["children"] is JsonArray ks) foreach (JsonObject k in ks) Node(k, g.tr);
            return g;
        }

        void Prescan(JsonNode j)
        {
            if (j is JsonArray arr) { foreach (var x in arr) Prescan(x); return; }
            if (!(j is JsonObject o)) return;
            if (!made.ContainsKey(o) && (string)o["$type"] is string tn && Serial.FindType(tn) is Type t && typeof(Object).IsAssignableFrom(t) && !typeof(Component).IsAssignableFrom(t)) Make(o, t);
            foreach (var kv in o) Prescan(kv.Value);
        }

        void Finish()
        {
            foreach (var f in fills.ToArray()) Prescan(f.def);
            foreach (var f in fills.ToArray()) FillObject(f.obj, f.def);
            foreach (var f in fills) if (f.obj is ISerializationCallbackReceiver r) r.OnAfterDeserialize();
            foreach (var c in receivers) c.OnAfterDeserialize();
            foreach (var f in fills) if (f.obj is ScriptableObject so) Engine.Wake(so);
        }

        internal void FillObject(object target, JsonObject def)
        {
            var t = target.GetType();
            foreach (var kv in def)
            {
                if (kv.Key.StartsWith("$")) continue;
                if (kv.Key == "name" && target is Object o && !(o is Component)) { o.name = (string)kv.Value; continue; }
                FieldInfo f = Array.Find(Serial.Fields(t), x => x.Name == kv.Key);
                try
                {
                    if (f != null) { f.SetValue(target, Convert(kv.Value, f.FieldType, f.GetValue(target))); continue; }
                    // Unity's serializer writes fields only and never calls property setters. Here
                    // a key with no serialized field falls back to a public, non-indexed instance
                    // property. A read-only property is reported only when the converted value is
                    // not the very object it already holds.
                    var p = t.GetProperty(kv.Key, BindingFlags.Instance | BindingFlags.Public);
                    if (p != null && p.GetIndexParameters().Length == 0)
                    {
                        object cur = p.CanRead ? p.GetValue(target) : null;
                        var v = Convert(kv.Value, p.PropertyType, cur);
                        if (p.CanWrite && p.SetMethod.IsPublic) p.SetValue(target, v);
                        else if (!ReferenceEquals(v, cur)) Debug.LogWarning("Asset: property " + t.Name + "." + kv.Key + " is read-only");
                        continue;
                    }
                    // A key that matches nothing is logged as a warning here, both for assets and
                    // for JsonUtility, whereas Unity skips such keys without a message.
                    Debug.LogWarning("Asset: no field " + t.Name + "." + kv.Key);
                }
                catch (Exception e) when (!(e is OutOfMemoryException)) { Debug.LogWarning("Asset: cannot set " + t.Name + "." + kv.Key + ": " + e.Message); }
            }
            // As Unity: serialized plain classes, lists and arrays are never left null.
            foreach (var f in Serial.Fields(t))
                if (f.GetValue(target) == null && !f.FieldType.IsValueType && f.FieldType != typeof(string) && !typeof(Object).IsAssignableFrom(f.FieldType))
                    f.SetValue(target, f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Serial.New(f.FieldType));
        }

        object Convert(JsonNode j, Type t, object existing)
        {
            if (j == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (j is JsonArray calls && t.GetMethod("AddPersistentCall") is MethodInfo add)
            {
                var ev = existing ?? Serial.New(t);
                foreach (JsonObject c in calls)
                {
                    var target = Resolve((string)c["target"] ?? "", typeof(GameObject)) as GameObject;
                    string method = (string)c["method"];
                    Object tgt = target;
                    // The persistent call is bound to the first component of the referenced
                    // GameObject that has the method, or else to the GameObject itself, whereas
                    // Unity's data names the exact object.
                    if (target != null) foreach (var comp in target.comps) if (Engine.FindMethod(comp.GetType(), method, true) != null) { tgt = comp; break; }
                    if (tgt == null) Debug.LogWarning("Asset: no target '" + c["target"] + "' for " + method);
                    // An object argument ({"$ref": path}) is taken as the type of the method's parameter, as Unity's persistent calls do.
                    object arg = c["arg"] is JsonObject a && (string)a["$ref"] is string r && tgt != null ? Resolve(r, Engine.FindMethod(tgt.GetType(), method, true)?.GetParameters() is { Length: 1 } ps ? ps[0].ParameterType : typeof(Object)) : Raw(c["arg"]);
                    add.Invoke(ev, new[] { tgt, method, arg });
                }
                return ev;
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (!(j is JsonObject r)) return null;
                if ((string)r["$ref"] is string rf) return Resolve(rf, t);
                if ((string)r["$res"] is string res) return Resources.Load(res, t);
                return made.TryGetValue(r, out var m) ? m : null;
            }
            if (t == typeof(object)) return Raw(j);
            if (t == typeof(string)) return j.GetValueKind() == JsonValueKind.String ? (string)j : j.ToJsonString();
            if (t.IsEnum) return j.GetValueKind() == JsonValueKind.String ? Enum.Parse(t, (string)j, true) : Enum.ToObject(t, (long)(double)j);
            if (t == typeof(bool)) return j.GetValueKind() == JsonValueKind.String ? bool.Parse((string)j) : (bool)j;
            if (t.IsPrimitive || t == typeof(decimal))
                return System.Convert.ChangeType(j.GetValueKind() == JsonValueKind.String ? double.Parse((string)j, CultureInfo.InvariantCulture) : (double)j, t, CultureInfo.InvariantCulture);
            if (Serial.Element(t) is Type et && j is JsonArray arr)
            {
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
                foreach (var x in arr) list.Add(Convert(x, et, null));
                if (!t.IsArray) return list;
                var a = Array.CreateInstance(et, list.Count);
                list.CopyTo(a, 0);
                return a;
            }
            if (j is JsonObject def)
            {
                var type = (string)def["$type"] is string tn && Serial.FindType(tn) is Type st && t.IsAssignableFrom(st) ? st : t;
                object inst = existing != null && existing.GetType() == type ? existing : type == typeof(Color) ? new Color(0, 0, 0, 1) : Serial.New(type);
                FillObject(inst, def);
                if (inst is Color col && def["a"] == null) { col.a = 1; inst = col; }
                if (inst is ISerializationCallbackReceiver rc) receivers.Add(rc);
                return inst;
            }
            throw new FormatException("cannot read " + j.ToJsonString() + " as " + t.Name);
        }

        static object Raw(JsonNode j)
        {
            if (j == null) return null;
            switch (j.GetValueKind())
            {
                case JsonValueKind.String: return (string)j;
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                case JsonValueKind.Number: double d = (double)j; return d == Math.Floor(d) && Math.Abs(d) < int.MaxValue ? (object)(int)d : (float)d;
                default: return j.ToJsonString();
            }
        }

        Object Resolve(string r, Type t)
        {
            Object o = null;
            if (ids.TryGetValue(r, out var byId)) o = byId;
            else if (root != null) o = r.Length == 0 ? root : root.tr.Find(r)?.go;
            if (o == null) { Debug.LogWarning("Asset: unresolved reference '" + r + "'"); return null; }
            var g = o as GameObject ?? (o as Component)?.go;
            if (t.IsInstanceOfType(o)) return o;
            if (g != null && t == typeof(GameObject)) return g;
            if (g != null && typeof(Component).IsAssignableFrom(t)) return g.GetComponent(t);
            return null;
        }
    }
}
