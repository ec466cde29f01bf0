// Stand-in for SimpleJSON (written from the game's calls): a JSON tree (JSONClass, JSONArray, JSONData), parse and print, files, and lazy nodes for missing keys.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON) => new JSONReader(aJSON).ReadAll();
    }

    // A read of a missing key gives a JSONLazy: it equals null, reads as default (string null, numbers 0, false, empty
    // array) and, when written to (indexer set, Add, As... set), creates the node and attaches it to its parent.
    public abstract class JSONNode
    {
        internal static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public virtual JSONNode this[string aKey] { get => new JSONLazy(null, aKey, -1); set { } }
        public virtual JSONNode this[int aIndex] { get => new JSONLazy(null, null, aIndex); set { } }
        public virtual int Count => 0;
        public virtual string Value => ToString();
        public virtual void Add(JSONNode aItem) { }
        public virtual JSONNode Remove(int aIndex) => null;
        internal virtual bool IsNull => false;
        internal virtual void SetData(JSONData d) { }
        internal abstract void Write(StringBuilder sb);

        /// <summary>
        /// A fraction such as "2.7" reads as 2 here, because the text is parsed as a double and
        /// truncated; SimpleJSON's AsInt uses int.TryParse and gives 0 for it.
        /// </summary>
        public int AsInt { get => (int)Number(); set => SetData(new JSONData(value)); }
        public float AsFloat { get => (float)Number(); set => SetData(JSONData.Num(value.ToString(Inv))); }
        public bool AsBool
        {
            // Text that is neither a bool nor a number reads as false here, while SimpleJSON gives
            // true for any non-empty text.
            get => bool.TryParse(Value, out bool b) ? b : Number() != 0;
            set => SetData(new JSONData(value));
        }
        /// <summary>
        /// A node that is not an array gives a new empty array here, where SimpleJSON gives null.
        /// </summary>
        public virtual JSONArray AsArray => new JSONArray();

        double Number() => double.TryParse(Value, NumberStyles.Float, Inv, out double d) ? d : 0;

        public override string ToString() { var sb = new StringBuilder(); Write(sb); return sb.ToString(); }

        /// <summary>
        /// Writes JSON text here, whereas SimpleJSON's SaveToFile and LoadFromFile use its binary
        /// format.
        /// </summary>
        public void SaveToFile(string aFileName)
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(aFileName));
            Directory.CreateDirectory(dir);
            File.WriteAllText(aFileName, ToString());
        }

        public static JSONNode LoadFromFile(string aFileName) => JSON.Parse(File.ReadAllText(aFileName));

        public static implicit operator JSONNode(string s) => new JSONData(s);
        public static implicit operator string(JSONNode d) => d?.Value;

        public static bool operator ==(JSONNode a, object b)
        {
            if (b is null) return a is null || a.IsNull;
            if (a is null) return b is JSONNode n && n.IsNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(JSONNode a, object b) => !(a == b);
        public override bool Equals(object obj) => this == obj;
        public override int GetHashCode() => base.GetHashCode();

        // What a container stores for a value: a written lazy node's result, or a null literal for null/unwritten.
        internal static JSONNode Stored(JSONNode v) => v is JSONLazy l ? (l.made ?? new JSONData((string)null)) : v ?? new JSONData((string)null);

        internal static void Quote(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4")); else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }
    }

    public class JSONData : JSONNode
    {
        string text;
        byte kind; // 0 null, 1 string, 2 number, 3 bool

        public JSONData(string aData) { text = aData; kind = (byte)(aData == null ? 0 : 1); }
        public JSONData(int aData) { text = aData.ToString(Inv); kind = 2; }
        public JSONData(bool aData) { text = aData ? "true" : "false"; kind = 3; }
        internal static JSONData Num(string t) => new JSONData(t) { kind = 2 };

        public override string Value => text;
        internal override bool IsNull => kind == 0;
        internal override void SetData(JSONData d) { text = d.text; kind = d.kind; }

        internal override void Write(StringBuilder sb)
        {
            if (kind == 0) sb.Append("null");
            else if (kind == 3 || (kind == 2 && double.IsFinite(double.Parse(text, NumberStyles.Float, Inv)))) sb.Append(text);
            else Quote(sb, text); // strings, and NaN/Infinity (not JSON numbers)
        }
    }

    public class JSONClass : JSONNode
    {
        readonly Dictionary<string, JSONNode> items = new Dictionary<string, JSONNode>();

        public override JSONNode this[string aKey]
        {
            get => items.TryGetValue(aKey, out JSONNode n) ? n : new JSONLazy(this, aKey, -1);
            set => items[aKey] = Stored(value);
        }
        /// <summary>
        /// There is no setter, so a write by index to an object is ignored here, while SimpleJSON
        /// replaces the value at that position.
        /// </summary>
        public override JSONNode this[int aIndex]
        {
            get { foreach (var n in items.Values) if (aIndex-- == 0) return n; return new JSONLazy(null, null, aIndex); }
        }
        public override int Count => items.Count;

        internal override void Write(StringBuilder sb)
        {
            sb.Append('{');
            bool first = true;
            foreach (var kv in items)
            {
                if (!first) sb.Append(',');
                first = false;
                Quote(sb, kv.Key);
                sb.Append(':');
                kv.Value.Write(sb);
            }
            sb.Append('}');
        }
    }

    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> items = new List<JSONNode>();
        internal JSONLazy pending; // the missing key this empty array was read from: it attaches there on first write

        public override JSONNode this[int aIndex]
        {
            get => aIndex >= 0 && aIndex < items.Count ? items[aIndex] : new JSONLazy(this, null, aIndex);
            set { if (aIndex >= 0 && aIndex < items.Count) items[aIndex] = Stored(value); else Add(value); }
        }
        public override int Count => items.Count;
        public override JSONArray AsArray => this;

        public override void Add(JSONNode aItem)
        {
            items.Add(Stored(aItem));
            if (pending is not null) { var l = pending; pending = null; l.Make(this); }
        }

        public override JSONNode Remove(int aIndex)
        {
            if (aIndex < 0 || aIndex >= items.Count) return null;
            var n = items[aIndex];
            items.RemoveAt(aIndex);
            return n;
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < items.Count; i++)
            {
                if (i > 0) sb.Append(',');
                items[i].Write(sb);
            }
            sb.Append(']');
        }
    }

    // The node read at a missing key (or index) of `owner`; `made` is what a write created there.
    sealed class JSONLazy : JSONNode
    {
        readonly JSONNode owner;
        readonly string key;
        readonly int index;
        internal JSONNode made;

        internal JSONLazy(JSONNode owner, string key, int index) { this.owner = owner; this.key = key; this.index = index; }

        internal JSONNode Make(JSONNode n)
        {
            if (made is not null) return made;
            made = n;
            if (owner is not null) { if (key != null) owner[key] = n; else owner[index] = n; }
            return n;
        }

        public override JSONNode this[string aKey]
        {
            get => made is not null ? made[aKey] : new JSONLazy(this, aKey, -1);
            set => Make(new JSONClass())[aKey] = value;
        }
        public override JSONNode this[int aIndex]
        {
            get => made is not null ? made[aIndex] : new JSONLazy(this, null, aIndex);
            set => Make(new JSONArray())[aIndex] = value;
        }
        public override int Count => made?.Count ?? 0;
        public override string Value => made?.Value;
        public override void Add(JSONNode aItem) => Make(new JSONArray()).Add(aItem);
        public override JSONNode Remove(int aIndex) => made?.Remove(aIndex);
        /// <summary>
        /// Reading AsInt, AsFloat, AsBool or AsArray of a missing key attaches nothing here until a
        /// write happens; SimpleJSON's lazy node already creates and attaches the node on such
        /// reads.
        /// </summary>
        public override JSONArray AsArray => made is not null ? made.AsArray : new JSONArray { pending = this };
        internal override bool IsNull => made is null || made.IsNull;
        internal override void SetData(JSONData d) { if (made is not null) made.SetData(d); else Make(d); }
        internal override void Write(StringBuilder sb) { if (made is not null) made.Write(sb); else sb.Append("null"); }
    }

    sealed class JSONReader
    {
        readonly string s;
        int p;

        internal JSONReader(string text) { s = text ?? ""; }

        internal JSONNode ReadAll()
        {
            var n = Read();
            Skip();
            if (p < s.Length) throw Error("unexpected text after the value");
            return n;
        }

        Exception Error(string what) => new FormatException("JSON parse error at " + p + ": " + what);

        void Skip() { while (p < s.Length && char.IsWhiteSpace(s[p])) p++; }

        bool Eat(char c)
        {
            Skip();
            if (p < s.Length && s[p] == c) { p++; return true; }
            return false;
        }

        void Expect(char c) { if (!Eat(c)) throw Error("expected '" + c + "'"); }

        JSONNode Read()
        {
            Skip();
            if (p >= s.Length) throw Error("unexpected end");
            char c = s[p];
            if (c == '{')
            {
                p++;
                var o = new JSONClass();
                if (Eat('}')) return o;
                do { Skip(); string k = ReadString(); Expect(':'); o[k] = Read(); } while (Eat(','));
                Expect('}');
                return o;
            }
            if (c == '[')
            {
                p++;
                var a = new JSONArray();
                if (Eat(']')) return a;
                do a.Add(Read()); while (Eat(','));
                Expect(']');
                return a;
            }
            if (c == '"') return new JSONData(ReadString());
            int start = p;
            while (p < s.Length && (char.IsLetterOrDigit(s[p]) || s[p] == '-' || s[p] == '+' || s[p] == '.')) p++;
            string word = s.Substring(start, p - start);
            if (word == "true" || word == "false") return new JSONData(word == "true");
            if (word == "null") return new JSONData((string)null);
            if (word.Length > 0 && (char.IsDigit(word[0]) || word[0] == '-') && double.TryParse(word, NumberStyles.Float, JSONNode.Inv, out _))
                return JSONData.Num(word);
            p = start;
            throw Error("unexpected character '" + c + "'");
        }

        string ReadString()
        {
            if (p >= s.Length || s[p] != '"') throw Error("expected a string");
            p++;
            var sb = new StringBuilder();
            while (true)
            {
                if (p >= s.Length) throw Error("unterminated string");
                char c = s[p++];
                if (c == '"') return sb.ToString();
                if (c != '\\') { sb.Append(c); continue; }
                if (p >= s.Length) throw Error("unterminated string");
                char e = s[p++];
                switch (e)
                {
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u':
                        if (p + 4 > s.Length || !int.TryParse(s.Substring(p, 4), NumberStyles.HexNumber, JSONNode.Inv, out int u))
                            throw Error("bad \\u escape");
                        sb.Append((char)u);
                        p += 4;
                        break;
                    default: sb.Append(e); break; // \" \\ \/
                }
            }
        }
    }
}
