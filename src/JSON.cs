using System;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace utils {
    /// <summary> Разбор JSON (на System.Text.Json). </summary>
    public static class JSON {
        /// <summary> The parsed text; null when the text is empty or not JSON. </summary>
        public static JSONNode Parse(string text) {
            if (string.IsNullOrEmpty(text))
                return null;
            try {
                return JSONNode.Wrap(JsonNode.Parse(text));
            } catch (JsonException) {
                return null;
            }
        }
    }

    /// <summary> Узел JSON: объект, массив или значение. </summary>
    public class JSONNode {
        protected readonly JsonNode Node;

        protected JSONNode(JsonNode node) {
            Node = node;
        }

        internal static JSONNode Wrap(JsonNode node) {
            if (node == null)
                return null;
            return node is JsonArray ? new JSONArray(node) : new JSONNode(node);
        }

        /// <summary> The member of that name; null when absent. </summary>
        public JSONNode this[string key] {
            get {
                var obj = Node as JsonObject;
                JsonNode value;
                return obj != null && obj.TryGetPropertyValue(key, out value) ? Wrap(value) : null;
            }
        }

        public JSONNode this[int index] {
            get {
                var array = Node as JsonArray;
                return array != null && index >= 0 && index < array.Count ? Wrap(array[index]) : null;
            }
        }

        public int Count {
            get {
                if (Node is JsonArray)
                    return ((JsonArray)Node).Count;
                return Node is JsonObject ? ((JsonObject)Node).Count : 0;
            }
        }

        public JSONArray AsArray {
            get { return this as JSONArray; }
        }

        /// <summary> A string as it is; any other value as its JSON text. </summary>
        public string Value {
            get {
                var value = Node as JsonValue;
                string s;
                if (value != null && value.TryGetValue(out s))
                    return s;
                return Node.ToJsonString();
            }
        }

        public string GetKey(string key, string def) {
            var node = this[key];
            return node != null ? node.Value : def;
        }

        public int GetInt(string key, int def) {
            var node = this[key];
            int result;
            return node != null && int.TryParse(node.Value, out result) ? result : def;
        }

        public bool GetBool(string key, bool def) {
            var node = this[key];
            bool result;
            return node != null && bool.TryParse(node.Value, out result) ? result : def;
        }

        /// <summary> The array of that name; an empty one when absent. </summary>
        public JSONArray GetArray(string key) {
            return this[key] as JSONArray ?? new JSONArray(new JsonArray());
        }

        /// <summary> length numbers from the array of that name; def where it has none. </summary>
        public int[] GetIntArray(string key, int def, int length) {
            var result = new int[length];
            var array = GetArray(key);
            for (var i = 0; i < length; i++) {
                int value;
                result[i] = i < array.Count && int.TryParse(array[i].Value, out value) ? value : def;
            }
            return result;
        }

        public T GetEnum<T>(string key, T def) where T : struct {
            T result;
            return Enum.TryParse(GetKey(key, string.Empty), out result) ? result : def;
        }

        public void Add(string key, string value) {
            Node[key] = value;
        }

        public void Add(string key, int value) {
            Node[key] = value;
        }

        public void Add(string key, bool value) {
            Node[key] = value;
        }

        public void Add(string key, int[] value) {
            var array = new JsonArray();
            foreach (var v in value)
                array.Add(v);
            Node[key] = array;
        }

        public void Add(string key, JSONNode value) {
            Node[key] = JsonNode.Parse(value.ToString());
        }

        public override string ToString() {
            return Node.ToJsonString();
        }
    }

    /// <summary> Массив JSON. </summary>
    public class JSONArray : JSONNode {
        internal JSONArray(JsonNode node) : base(node) {
        }
    }
}
