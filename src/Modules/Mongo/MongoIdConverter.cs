/*
 * Converts MongoId values to and from JSON for Newtonsoft. Writing emits the bare string Value.
 * Reading accepts a JSON string, a JSON integer, or an object whose "$id" or "oid" property holds
 * the id, and it yields null for any other token. MongoId names this converter in its
 * JsonConverter attribute, so Newtonsoft uses this mapping wherever it serializes a MongoId.
 */
using System;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Mongo
{
    public class MongoIdConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // The cast assumes the value is a MongoId; the id goes out as a plain JSON string
            // rather than as an object.
            var ltid = (MongoId)value;
            writer.WriteValue(ltid.Value);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.String)
            {
                var id = (string)reader.Value;
                return (MongoId)id;
            }

            if (reader.TokenType == JsonToken.Integer)
            {
                // A numeric id becomes its decimal text, so a JSON 123 reads back as the id "123".
                var id = reader.Value.ToString();
                return (MongoId)id;
            }

            if (reader.TokenType == JsonToken.StartObject)
            {
                MongoId id = null;
                string propertyName = string.Empty;
                // Scans tokens up to the first EndObject. The last property name is remembered so
                // that the next string or integer value can be matched against it, and a later
                // matching value overwrites an earlier one.
                while (reader.Read())
                {
                    if (reader.Value != null)
                    {
                        if (reader.TokenType == JsonToken.PropertyName)
                        {
                            propertyName = reader.Value.ToString();
                        }

                        if (reader.TokenType == JsonToken.String || reader.TokenType == JsonToken.Integer)
                        {
                            if (propertyName == "$id")
                            {
                                id = new MongoId(reader.Value.ToString());
                            }

                            if (propertyName == "oid")
                            {
                                id = new MongoId(reader.Value.ToString());
                            }
                        }
                    }

                    if (reader.TokenType == JsonToken.EndObject)
                    {
                        return id;
                    }
                }
            }

            // Tokens other than string, integer or object, such as JSON null, produce a null id.
            return null;
        }

        public override bool CanConvert(Type objectType)
        {
            // Only the exact MongoId type matches; derived types are not claimed.
            return typeof(MongoId) == objectType;
        }
    }
}
