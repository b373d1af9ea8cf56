using System;
using System.Collections;
using GalsaNia.Quatatia.Helper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace GalsaNia.Quatatia.Services
{
    /// <summary>
    /// The SerializationInfo constructor keeps Hashtable's binary deserialization working; JSON
    /// goes through the converter below.
    /// </summary>
    [Serializable]
    [JsonConverter(typeof(AnnoyingIosHashtableConverter))]
    public class AnnoyingIosHashtable : Hashtable
    {
        public AnnoyingIosHashtable() {}

        public AnnoyingIosHashtable(System.Runtime.Serialization.SerializationInfo info, 
            System.Runtime.Serialization.StreamingContext context) : base (info, context){}
    }

    internal class AnnoyingIosHashtableConverter : JsonCreationConverter<AnnoyingIosHashtable>
    {
        // The original vesion of the game had a wrong implementation of the hasthable serializer
        // used by the loca system. Because the data structure has been released to the app stores,
        // this has to be preserved.
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A null, array or scalar token is skipped whole and yields an empty table instead of
            // failing.
            if (reader.TokenType != JsonToken.StartObject)
            {
                reader.Skip();
                return new AnnoyingIosHashtable();
            }

            var jObject = JObject.Load(reader);            
            var target = Create(objectType, jObject);

            return target;
        }

        protected override AnnoyingIosHashtable Create(Type objectType, JObject jObject)
        {          
            AnnoyingIosHashtable output = new AnnoyingIosHashtable();
            if (jObject.Count == 0) return output;

            foreach (var prop in jObject.Properties())
            {
                // Each value is stored as its text via ToString: numbers become strings, and
                // nested objects or arrays become JSON text.
                output.Add(prop.Name, prop.Value.ToString());
            }
            return output;
        }
    }
}
