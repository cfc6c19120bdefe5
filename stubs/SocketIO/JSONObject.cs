// Stand-in for the JSONObject class that ships with UnitySocketIO: a JSON tree whose node is an
// object (keys + list), an array (list), a string (str), a number (n, f, i), a bool (b) or null.
// Parsing and writing go through Newtonsoft.Json.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SocketIO
{
    public class JSONObject
    {
        public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

        public Type type = Type.NULL;
        public List<JSONObject> list;
        public List<string> keys;
        public string str;
        public double n;
        public bool useInt;
        public long i;
        public bool b;

        public JSONObject() { }

        /// <summary>Parses JSON text.</summary>
        public JSONObject(string json)
        {
            var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None };
            From(JToken.ReadFrom(reader));
        }

        JSONObject(JToken token) { From(token); }

        public static JSONObject CreateStringObject(string value)
        {
            return new JSONObject { type = Type.STRING, str = value };
        }

        public float f { get { return (float)n; } }
        public int Count { get { return list == null ? 0 : list.Count; } }
        public bool IsNull { get { return type == Type.NULL; } }
        public bool IsObject { get { return type == Type.OBJECT; } }
        public bool IsArray { get { return type == Type.ARRAY; } }

        /// <summary>The field's value, or null when the object has no such field.</summary>
        public JSONObject this[string key] { get { return GetField(key); } }
        public JSONObject this[int index] { get { return list[index]; } }

        public JSONObject GetField(string key)
        {
            int at = keys == null ? -1 : keys.IndexOf(key);
            return at < 0 ? null : list[at];
        }

        public bool HasField(string key) { return keys != null && keys.Contains(key); }

        /// <summary>Adds a field; a null node becomes an object first.</summary>
        public void AddField(string key, JSONObject value)
        {
            if (type == Type.NULL) { type = Type.OBJECT; list = new List<JSONObject>(); keys = new List<string>(); }
            keys.Add(key);
            list.Add(value ?? new JSONObject());
        }

        public void AddField(string key, string value) { AddField(key, CreateStringObject(value)); }
        public void AddField(string key, bool value) { AddField(key, new JSONObject { type = Type.BOOL, b = value }); }
        public void AddField(string key, long value) { AddField(key, Number(value)); }
        public void AddField(string key, int value) { AddField(key, Number(value)); }
        public void AddField(string key, float value) { AddField(key, new JSONObject { type = Type.NUMBER, n = value, i = (long)value }); }

        /// <summary>Appends an element; a null node becomes an array first.</summary>
        public void Add(JSONObject value)
        {
            if (type == Type.NULL) { type = Type.ARRAY; list = new List<JSONObject>(); }
            list.Add(value ?? new JSONObject());
        }

        public void Add(string value) { Add(CreateStringObject(value)); }

        static JSONObject Number(long value)
        {
            return new JSONObject { type = Type.NUMBER, n = value, i = value, useInt = true };
        }

        void From(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    type = Type.OBJECT; list = new List<JSONObject>(); keys = new List<string>();
                    foreach (var p in ((JObject)token).Properties()) { keys.Add(p.Name); list.Add(new JSONObject(p.Value)); }
                    break;
                case JTokenType.Array:
                    type = Type.ARRAY; list = new List<JSONObject>();
                    foreach (var t in token) list.Add(new JSONObject(t));
                    break;
                case JTokenType.Integer:
                    type = Type.NUMBER; useInt = true; i = (long)token; n = i;
                    break;
                case JTokenType.Float:
                    type = Type.NUMBER; n = (double)token; i = (long)n;
                    break;
                case JTokenType.Boolean:
                    type = Type.BOOL; b = (bool)token;
                    break;
                case JTokenType.Null:
                case JTokenType.Undefined:
                    break;
                default:
                    type = Type.STRING; str = (string)token;
                    break;
            }
        }

        internal void Write(JsonWriter w)
        {
            switch (type)
            {
                case Type.OBJECT:
                    w.WriteStartObject();
                    for (int k = 0; k < list.Count; k++) { w.WritePropertyName(keys[k]); list[k].Write(w); }
                    w.WriteEndObject();
                    break;
                case Type.ARRAY:
                    w.WriteStartArray();
                    foreach (var e in list) e.Write(w);
                    w.WriteEndArray();
                    break;
                case Type.STRING: w.WriteValue(str); break;
                case Type.NUMBER: if (useInt) w.WriteValue(i); else w.WriteValue(n); break;
                case Type.BOOL: w.WriteValue(b); break;
                default: w.WriteNull(); break;
            }
        }

        /// <summary>The node as compact JSON text.</summary>
        public override string ToString()
        {
            var sw = new StringWriter(CultureInfo.InvariantCulture);
            using (var w = new JsonTextWriter(sw)) Write(w);
            return sw.ToString();
        }
    }
}
