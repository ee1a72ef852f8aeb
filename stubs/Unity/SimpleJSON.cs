// Stand-in for SimpleJSON: JSONNode.Parse through System.Text.Json; throws on bad JSON.
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    public class JSONNode
    {
        readonly JsonNode node;
        JSONNode(JsonNode node) { this.node = node; }
        public static JSONNode Parse(string json) { return new JSONNode(JsonNode.Parse(json)); }
    }
}
