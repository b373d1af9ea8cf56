/*
 * Lets Json.NET read and write UpgradeType as its plain name string. Writing emits TypeString, and
 * reading a string goes through the registry cast, which throws for unknown names. A JSON null
 * becomes NONE, and any other token yields null.
 */
using System;
using Newtonsoft.Json;
using GalsaNia.Quatatia.Modules.Upgrades;
 
namespace GalsaNia.Quatatia.Modules.Upgrades {
    
    public class UpgradeTypeConverter : JsonConverter {
        
        public UpgradeTypeConverter() {
        }
        
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
            writer.WriteValue(((UpgradeType)value).TypeString);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
            if(reader.TokenType == JsonToken.String) {
                string code = (string) reader.Value;
                return (UpgradeType) code; 
            }
            if(reader.TokenType == JsonToken.Null) {
                return UpgradeType.NONE;
            }
            return null;
        }
        
        public override bool CanConvert(Type objectType) {
            // Handles only the exact UpgradeType type.
            return typeof(UpgradeType) == objectType;
        }
    }
}
