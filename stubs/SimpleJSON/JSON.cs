// Replaces SimpleJSON's JSON.Parse and JSONNode (key indexer, AsInt, AsFloat) with a small node tree over System.Text.Json.
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            using JsonDocument doc = JsonDocument.Parse(aJSON);
            return JSONNode.From(doc.RootElement);
        }
    }

    // One JSON value: an object's members by key, or a leaf kept as its text. A missing key gives an
    // empty node, whose AsInt/AsFloat read 0 as in SimpleJSON.
    public class JSONNode
    {
        private readonly Dictionary<string, JSONNode> m_members;
        private readonly string m_value;

        private JSONNode(Dictionary<string, JSONNode> members, string value) { m_members = members; m_value = value; }

        internal static JSONNode From(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, JSONNode> d = new Dictionary<string, JSONNode>();
                    foreach (JsonProperty p in e.EnumerateObject()) d[p.Name] = From(p.Value);
                    return new JSONNode(d, "");
                case JsonValueKind.String: return new JSONNode(null, e.GetString());
                case JsonValueKind.Number:
                case JsonValueKind.True:
                case JsonValueKind.False: return new JSONNode(null, e.GetRawText());
                default: return new JSONNode(null, "");
            }
        }

        public JSONNode this[string aKey]
        {
            get { return m_members != null && m_members.TryGetValue(aKey, out JSONNode n) ? n : new JSONNode(null, ""); }
        }

        // Numbers, and strings that hold numbers, read as numbers; anything else reads 0.
        public int AsInt { get { return (int)AsDouble; } }
        public float AsFloat { get { return (float)AsDouble; } }
        private double AsDouble { get { return double.TryParse(m_value, NumberStyles.Float, CultureInfo.InvariantCulture, out double v) ? v : 0.0; } }

        public override string ToString() { return m_value; }
    }
}
