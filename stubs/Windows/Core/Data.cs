// Stand-in for Windows.Data.Json and Windows.Data.Xml.Dom (WinRT): JSON values over System.Text.Json, XML documents over System.Xml.Linq.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Xml.Linq;

namespace Windows.Data.Json
{
    public enum JsonValueType
    {
        Null,
        Boolean,
        Number,
        String,
        Array,
        Object
    }

    public interface IJsonValue
    {
        JsonValueType ValueType { get; }

        string GetString();

        JsonArray GetArray();

        JsonObject GetObject();
    }

    public sealed class JsonValue : IJsonValue
    {
        private readonly object value;

        internal JsonValue(JsonValueType type, object value)
        {
            ValueType = type;
            this.value = value;
        }

        public JsonValueType ValueType { get; }

        public string GetString() => Json.As<string>(this, JsonValueType.String, value);

        public JsonArray GetArray() => Json.As<JsonArray>(this, JsonValueType.Array, null);

        public JsonObject GetObject() => Json.As<JsonObject>(this, JsonValueType.Object, null);
    }

    public sealed class JsonObject : Dictionary<string, IJsonValue>, IJsonValue
    {
        public JsonValueType ValueType => JsonValueType.Object;

        public static JsonObject Parse(string input)
        {
            return Json.Parse(input).GetObject();
        }

        public string GetString() => Json.As<string>(this, JsonValueType.String, null);

        public JsonArray GetArray() => Json.As<JsonArray>(this, JsonValueType.Array, null);

        public JsonObject GetObject() => this;
    }

    public sealed class JsonArray : List<IJsonValue>, IJsonValue
    {
        public JsonValueType ValueType => JsonValueType.Array;

        public static JsonArray Parse(string input)
        {
            return Json.Parse(input).GetArray();
        }

        public string GetString() => Json.As<string>(this, JsonValueType.String, null);

        public JsonArray GetArray() => this;

        public JsonObject GetObject() => Json.As<JsonObject>(this, JsonValueType.Object, null);
    }

    internal static class Json
    {
        public static IJsonValue Parse(string input)
        {
            using var document = JsonDocument.Parse(input);
            return Convert(document.RootElement);
        }

        public static T As<T>(IJsonValue source, JsonValueType wanted, object value)
        {
            if (source.ValueType != wanted)
            {
                throw new InvalidOperationException("JSON value is " + source.ValueType + ", not " + wanted + ".");
            }
            return (T)value;
        }

        private static IJsonValue Convert(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    var obj = new JsonObject();
                    foreach (var property in element.EnumerateObject())
                    {
                        obj[property.Name] = Convert(property.Value);
                    }
                    return obj;
                case JsonValueKind.Array:
                    var array = new JsonArray();
                    array.AddRange(element.EnumerateArray().Select(Convert));
                    return array;
                case JsonValueKind.String:
                    return new JsonValue(JsonValueType.String, element.GetString());
                case JsonValueKind.Number:
                    return new JsonValue(JsonValueType.Number, element.GetDouble());
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return new JsonValue(JsonValueType.Boolean, element.GetBoolean());
                default:
                    return new JsonValue(JsonValueType.Null, null);
            }
        }
    }
}

namespace Windows.Data.Xml.Dom
{
    public sealed class XmlDocument
    {
        private XDocument document = new XDocument();

        public void LoadXml(string xml)
        {
            document = XDocument.Parse(xml);
        }

        public string GetXml()
        {
            return document.ToString(SaveOptions.DisableFormatting);
        }
    }
}
