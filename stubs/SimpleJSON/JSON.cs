// Stand-in for the SimpleJSON library: JSON.Parse and the node indexer and string conversion
// the game uses, over System.Text.Json.

using System.Text.Json;
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    public static class JSON
    {
        /// <summary>Parses JSON text; the text "null" gives a node with no members.</summary>
        public static JSONNode Parse(string aJSON)
        {
            return new JSONNode(JsonNode.Parse(aJSON));
        }
    }

    public class JSONNode
    {
        private readonly JsonNode node;

        internal JSONNode(JsonNode node)
        {
            this.node = node;
        }

        /// <summary>The member with that key, or null when there is none (or it is JSON null).</summary>
        public JSONNode this[string aKey]
        {
            get
            {
                JsonObject obj = node as JsonObject;
                if (obj == null)
                    return null;

                JsonNode child;
                if (!obj.TryGetPropertyValue(aKey, out child) || child == null)
                    return null;

                return new JSONNode(child);
            }
        }

        /// <summary>A string's text, a number's or boolean's JSON text, otherwise empty.</summary>
        public string Value
        {
            get
            {
                JsonValue value = node as JsonValue;
                if (value == null)
                    return string.Empty;

                if (value.GetValueKind() == JsonValueKind.String)
                    return value.GetValue<string>();

                return value.ToJsonString();
            }
        }

        public override string ToString()
        {
            return node == null ? "null" : node.ToJsonString();
        }

        public static implicit operator string(JSONNode d)
        {
            return d == null ? null : d.Value;
        }
    }
}
