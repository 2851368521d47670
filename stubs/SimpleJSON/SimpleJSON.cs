// Stand-in for the SimpleJSON library: a small JSON node tree (objects, arrays, strings, numbers, bools), parsing handed to System.Text.Json.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SimpleJSON
{
    public abstract class JSONNode : IEnumerable<KeyValuePair<string, JSONNode>>
    {
        public virtual JSONNode this[string key] { get { return null; } }
        public virtual JSONNode this[int index] { get { return null; } }
        public virtual int Count { get { return 0; } }
        public virtual string Value { get { return string.Empty; } }

        public virtual void Add(string key, JSONNode item) { }

        public void Add(JSONNode item)
        {
            Add(null, item);
        }

        public int AsInt
        {
            get
            {
                double value;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? (int)value : 0;
            }
        }

        public bool AsBool
        {
            get
            {
                bool value;
                return bool.TryParse(Value, out value) ? value : !string.IsNullOrEmpty(Value);
            }
        }

        // Objects yield their key/value pairs, arrays their items with an empty key.
        public virtual IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            yield break;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal abstract void Write(StringBuilder sb);

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }

        /// <summary>
        /// Only string, int and bool convert implicitly here; SimpleJSON also converts from double,
        /// float and long, and from a node back to those types.
        /// </summary>
        public static implicit operator JSONNode(string value)
        {
            return value == null ? (JSONNode)new JSONNull() : new JSONString(value);
        }

        public static implicit operator JSONNode(int value)
        {
            return new JSONNumber(value);
        }

        public static implicit operator JSONNode(bool value)
        {
            return new JSONBool(value);
        }

        static readonly JsonSerializerOptions writeOptions = new JsonSerializerOptions() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        internal static void WriteString(StringBuilder sb, string value)
        {
            sb.Append(JsonSerializer.Serialize(value, writeOptions));
        }
    }

    public class JSONObject : JSONNode
    {
        readonly Dictionary<string, JSONNode> dict = new Dictionary<string, JSONNode>();

        /// <summary>
        /// A missing key gives null here, while SimpleJSON returns a lazy-creator node with an
        /// empty Value, so a chained lookup such as node["a"]["b"] throws a NullReferenceException
        /// here instead; there is also no setter.
        /// </summary>
        public override JSONNode this[string key]
        {
            get { JSONNode node; return dict.TryGetValue(key, out node) ? node : null; }
        }

        public override int Count { get { return dict.Count; } }

        public override void Add(string key, JSONNode item)
        {
            dict[key ?? System.Guid.NewGuid().ToString()] = item ?? new JSONNull();
        }

        public override IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            return dict.GetEnumerator();
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('{');
            bool first = true;
            foreach (KeyValuePair<string, JSONNode> pair in dict)
            {
                if (!first) sb.Append(',');
                first = false;
                WriteString(sb, pair.Key);
                sb.Append(':');
                pair.Value.Write(sb);
            }
            sb.Append('}');
        }
    }

    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> list = new List<JSONNode>();

        /// <summary>
        /// An index out of range gives null, unlike SimpleJSON, which returns a lazy-creator node;
        /// items can only be added, not set by index.
        /// </summary>
        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < list.Count ? list[index] : null; }
        }

        public override int Count { get { return list.Count; } }

        public override void Add(string key, JSONNode item)
        {
            list.Add(item ?? new JSONNull());
        }

        public override IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            foreach (JSONNode node in list)
                yield return new KeyValuePair<string, JSONNode>(string.Empty, node);
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < list.Count; i++)
            {
                if (i > 0) sb.Append(',');
                list[i].Write(sb);
            }
            sb.Append(']');
        }
    }

    public class JSONString : JSONNode
    {
        readonly string value;

        public JSONString(string value)
        {
            this.value = value;
        }

        public override string Value { get { return value; } }

        internal override void Write(StringBuilder sb)
        {
            WriteString(sb, value);
        }
    }

    public class JSONNumber : JSONNode
    {
        readonly double value;

        public JSONNumber(double value)
        {
            this.value = value;
        }

        public override string Value
        {
            get { return value.ToString("R", CultureInfo.InvariantCulture); }
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append(Value);
        }
    }

    public class JSONBool : JSONNode
    {
        readonly bool value;

        public JSONBool(bool value)
        {
            this.value = value;
        }

        public override string Value { get { return value ? "true" : "false"; } }

        internal override void Write(StringBuilder sb)
        {
            sb.Append(Value);
        }
    }

    public class JSONNull : JSONNode
    {
        internal override void Write(StringBuilder sb)
        {
            sb.Append("null");
        }
    }

    public static class JSON
    {
        /// <summary>
        /// Malformed text throws System.Text.Json's JsonException, while SimpleJSON's own parser is
        /// more lenient and, for example, accepts unquoted values.
        /// </summary>
        public static JSONNode Parse(string text)
        {
            using (JsonDocument document = JsonDocument.Parse(text))
            {
                return Convert(document.RootElement);
            }
        }

        static JSONNode Convert(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    JSONObject obj = new JSONObject();
                    foreach (JsonProperty property in element.EnumerateObject())
                        obj.Add(property.Name, Convert(property.Value));
                    return obj;
                case JsonValueKind.Array:
                    JSONArray array = new JSONArray();
                    foreach (JsonElement item in element.EnumerateArray())
                        array.Add(Convert(item));
                    return array;
                case JsonValueKind.String:
                    return new JSONString(element.GetString());
                case JsonValueKind.Number:
                    return new JSONNumber(element.GetDouble());
                case JsonValueKind.True:
                    return new JSONBool(true);
                case JsonValueKind.False:
                    return new JSONBool(false);
                default:
                    return new JSONNull();
            }
        }
    }
}
