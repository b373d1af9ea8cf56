/*
 * Lets Json.NET write a BuildingType as its type string and read it back through the implicit
 * string conversion.
 */
using System;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Park {

    public class BuildingTypeConverter : JsonConverter {
        
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(((BuildingType)value).TypeString);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // An unregistered string throws InvalidCastException, and any non-string token, such
            // as a JSON null, yields null.
            if (reader.TokenType == JsonToken.String)
            {
                string s = (string)reader.Value;
                return (BuildingType)s;
            }
            return null;
        }

        public override bool CanConvert(Type objectType) {
            return typeof(BuildingType) == objectType;
        }
    }
}
