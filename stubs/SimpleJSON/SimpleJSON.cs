// Stand-in for SimpleJSON (the Unity JSON parser): only the members the game calls, over System.Text.Json.Nodes.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    public static class JSON
    {
        // Text that is not JSON (e.g. an empty response) gives no node, as SimpleJSON's parser does.
        public static JSONNode Parse(string text)
        {
            try { return new JSONNode(JsonNode.Parse(text ?? "")); }
            catch (JsonException) { return null; }
        }
    }

    public class JSONNode
    {
        readonly JsonNode node;
        internal JSONNode(JsonNode node) { this.node = node; }

        public JSONNode this[string key] =>
            new JSONNode(node is JsonObject obj && obj.TryGetPropertyValue(key, out JsonNode child) ? child : null);

        public string Value
        {
            get
            {
                if (node is not JsonValue v) return "";
                switch (v.GetValueKind())
                {
                    case JsonValueKind.String: return v.GetValue<string>();
                    case JsonValueKind.True: return "true";
                    case JsonValueKind.False: return "false";
                    case JsonValueKind.Number: return v.ToJsonString();
                    default: return "";
                }
            }
        }

        public int AsInt =>
            double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? (int)d : 0;

        /// <summary>
        /// On a node that is not an array, AsArray gives an empty sequence in this stub, unlike
        /// SimpleJSON, which returns null there, so a foreach over it would throw.
        /// </summary>
        public JSONArray AsArray => new JSONArray(node as JsonArray);
    }

    public class JSONArray : IEnumerable<JSONNode>
    {
        readonly JsonArray array;
        internal JSONArray(JsonArray array) { this.array = array; }

        public IEnumerator<JSONNode> GetEnumerator()
        {
            if (array == null) yield break;
            foreach (JsonNode item in array) yield return new JSONNode(item);
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
