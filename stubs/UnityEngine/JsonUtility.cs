// Stand-in for UnityEngine.JsonUtility: real JSON (de)serialization of the serialized fields (public or [SerializeField]).
using System;
using System.Collections;
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions compact = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static readonly JsonSerializerOptions pretty = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, WriteIndented = true };

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint) => obj == null ? "" : Write(obj, 0).ToJsonString(prettyPrint ? pretty : compact);

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            var o = Serial.New(type);
            // Unlike Unity's JsonUtility, which fills fields only and passes over unknown keys
            // silently, this goes through the asset reader, which also sets public properties and
            // logs a warning for each unmatched key.
            AssetReader.Overwrite(json, o);
            return o;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite) { if (!string.IsNullOrEmpty(json)) AssetReader.Overwrite(json, objectToOverwrite); }

        static JsonNode Write(object v, int depth)
        {
            if (v is ISerializationCallbackReceiver r) r.OnBeforeSerialize();
            var o = new JsonObject();
            foreach (var f in Serial.Fields(v.GetType())) o[f.Name] = Value(f.GetValue(v), f.FieldType, depth + 1);
            return o;
        }

        static JsonNode Value(object v, Type t, int depth)
        {
            if (typeof(Object).IsAssignableFrom(t)) return new JsonObject { ["instanceID"] = v is Object uo && uo ? uo.GetInstanceID() : 0 };
            if (t == typeof(string)) return JsonValue.Create((string)v ?? "");
            if (t.IsEnum) return JsonValue.Create(System.Convert.ToInt64(v));
            if (v is bool b) return JsonValue.Create(b);
            if (v is float fl) return JsonValue.Create(double.Parse(fl.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));
            if (t.IsPrimitive) return JsonValue.Create(System.Convert.ToDouble(v));
            if (Serial.Element(t) is Type et)
            {
                var a = new JsonArray();
                if (v != null) foreach (var x in (IEnumerable)v) a.Add(Value(x, et, depth + 1));
                return a;
            }
            if (depth > 10) return null;
            return Write(v ?? Serial.New(t), depth);
        }
    }
}
