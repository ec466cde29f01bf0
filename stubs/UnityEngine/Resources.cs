// Stand-in for UnityEngine.Resources: one generic loader, by reflection, of the asset files in the Resources folder beside the running assembly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
namespace UnityEngine
{
    public class ResourceRequest : AsyncOperation
    {
        internal Object m_asset;
        public Object asset => m_asset;
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        const string Prefab = ".prefab.json", Asset = ".asset.json";
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type type)
        {
            path = (path ?? "").Replace('\\', '/');
            if (IsArt(type) && (path.Length == 0 || path.EndsWith("/"))) return null; // a folder is no asset
            path = path.Trim('/');
            // An art type gets a new empty asset of that type, named after the path, even when no
            // such file exists. Unity returns null for a path it cannot find.
            if (IsArt(type)) return Cached("art:" + type.Name + ":" + path, () =>
            {
                var o = (Object)Serial.New(type);
                o.name = Path.GetFileName(path);
                if (o is Sprite s) s.texture = new Texture2D { name = o.name };
                return o;
            });
            bool wantGo = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
            bool wantText = type == typeof(TextAsset), wantSo = typeof(ScriptableObject).IsAssignableFrom(type);
            bool any = type == typeof(Object);
            Object a = null;
            if ((any || wantGo) && Locate(path + Prefab) is string pf) a = Cached(pf, () => AssetReader.ReadPrefab(File.ReadAllText(pf), Stem(pf), o => cache[pf] = o));
            if (a == null && (any || wantSo) && Locate(path + Asset) is string af) a = Cached(af, () => AssetReader.ReadAsset(File.ReadAllText(af), type, Stem(af), o => cache[af] = o));
            if (a == null && (any || wantText) && Locate(path + ".*") is string tf) a = Cached(tf, () => new TextAsset(File.ReadAllBytes(tf)) { name = Stem(tf) });
            if (a is GameObject g && typeof(Component).IsAssignableFrom(type)) return g.GetComponent(type);
            return type.IsInstanceOfType(a) ? a : null;
        }

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static Object[] LoadAll(string path, Type type)
        {
            path = (path ?? "").Replace('\\', '/').Trim('/');
            var dir = path.Length == 0 ? Root : Locate(path);
            var found = new List<Object>();
            if (dir == null || !Directory.Exists(dir)) { var one = Load(path, type); if (one != null) found.Add(one); return found.ToArray(); }
            foreach (var f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
            {
                var rel = Path.GetRelativePath(Root, f).Replace('\\', '/');
                if (rel.EndsWith(".meta")) continue;
                string key = rel.EndsWith(Prefab) ? rel.Substring(0, rel.Length - Prefab.Length) : rel.EndsWith(Asset) ? rel.Substring(0, rel.Length - Asset.Length) : null;
                if (key == null) { int dot = rel.LastIndexOf('.'); key = dot > rel.LastIndexOf('/') ? rel.Substring(0, dot) : rel; }
                bool textFile = !rel.EndsWith(Prefab) && !rel.EndsWith(Asset);
                if (textFile && !IsArt(type) && type != typeof(TextAsset) && type != typeof(Object)) continue;
                if (!textFile && (type == typeof(TextAsset) || IsArt(type))) continue;
                var o = Load(key, rel.EndsWith(Prefab) && type == typeof(Object) ? typeof(GameObject) : type);
                if (o != null && !found.Contains(o)) found.Add(o);
            }
            return found.ToArray();
        }

        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        /// <summary>
        /// The load happens at once, so the asset is set before the request is returned. In Unity
        /// the asset of a ResourceRequest is loaded over later frames and is ready once isDone is
        /// true.
        /// </summary>
        public static ResourceRequest LoadAsync(string path, Type type) => new ResourceRequest { m_asset = Load(path, type) };

        static string Stem(string file) { var n = Path.GetFileName(file); return n.Substring(0, n.IndexOf('.') < 0 ? n.Length : n.IndexOf('.')); }
        static bool IsArt(Type t) => t == typeof(Sprite) || typeof(Texture).IsAssignableFrom(t) || t == typeof(AudioClip) || t == typeof(Material) || t == typeof(Font);

        static Object Cached(string key, Func<Object> make)
        {
            if (cache.TryGetValue(key, out var o) && Object.Alive(o)) return o;
            try { return cache[key] = make(); }
            catch (Exception e) when (e is System.Text.Json.JsonException || e is InvalidOperationException || e is InvalidCastException) { cache.Remove(key); Debug.LogError("Resources: cannot load " + key + ": " + e.Message); return null; }
        }

        // Finds a file or folder under Resources, ignoring case; a last segment "name.*" matches any extension but the JSON assets'.
        static string Locate(string rel)
        {
            var cur = Root;
            var parts = rel.Split('/');
            for (int i = 0; i < parts.Length; i++)
            {
                if (!Directory.Exists(cur)) return null;
                string p = parts[i], hit = null;
                bool last = i == parts.Length - 1;
                if (last && p.EndsWith(".*"))
                {
                    var stem = p.Substring(0, p.Length - 1);
                    foreach (var f in Directory.GetFiles(cur).OrderBy(f => f, StringComparer.Ordinal))
                    {
                        var n = Path.GetFileName(f);
                        if (n.StartsWith(stem, StringComparison.OrdinalIgnoreCase) && n.IndexOf('.', stem.Length) < 0 && !n.EndsWith(".meta") && !n.EndsWith(Prefab) && !n.EndsWith(Asset)) return f;
                    }
                    return null;
                }
                var exact = Path.Combine(cur, p);
                if (File.Exists(exact) || Directory.Exists(exact)) hit = exact;
                else foreach (var e in Directory.GetFileSystemEntries(cur)) if (string.Equals(Path.GetFileName(e), p, StringComparison.OrdinalIgnoreCase)) { hit = e; break; }
                if (hit == null) return null;
                if (last) return hit;
                cur = hit;
            }
            return cur;
        }
    }
}
