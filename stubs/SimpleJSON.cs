// Stand-in for the SimpleJSON library: a thin layer on System.Text.Json with the members the
// scripts call (the int indexer reaches an object's n-th value or an array's n-th item).
using System.Linq;
using System.Text.Json;

namespace SimpleJSON
{
    public class JSONNode
    {
        readonly JsonElement element;
        readonly bool missing;

        internal JSONNode(JsonElement element, bool missing = false) { this.element = element; this.missing = missing; }

        public JSONNode this[int index] {
            get {
                if (!missing && element.ValueKind == JsonValueKind.Array && index < element.GetArrayLength()) return new JSONNode(element[index]);
                if (!missing && element.ValueKind == JsonValueKind.Object) {
                    JsonProperty[] properties = element.EnumerateObject().ToArray();
                    if (index < properties.Length) return new JSONNode(properties[index].Value);
                }
                return new JSONNode(default(JsonElement), true);
            }
        }

        public int Count {
            get {
                if (missing) return 0;
                if (element.ValueKind == JsonValueKind.Array) return element.GetArrayLength();
                return element.ValueKind == JsonValueKind.Object ? element.EnumerateObject().Count() : 0;
            }
        }

        string Value {
            get {
                if (missing || element.ValueKind == JsonValueKind.Null) return null;
                return element.ValueKind == JsonValueKind.String ? element.GetString() : element.GetRawText();
            }
        }

        public int AsInt { get { return double.TryParse(Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double d) ? (int)d : 0; } }
        /// <summary>
        /// Here "yes", "True" and "0" all give false. SimpleJSON first parses the text as a bool,
        /// then gives true for any other non-empty value, so all three give true there.
        /// </summary>
        public bool AsBool { get { return Value == "true" || AsInt != 0; } }

        public static explicit operator string(JSONNode node) { return node == null ? null : node.Value; }
    }

    public static class JSON
    {
        public static JSONNode Parse(string json) { return new JSONNode(JsonDocument.Parse(json).RootElement); }
    }
}
