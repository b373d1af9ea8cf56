/*
 * Write-only Json.NET converter that turns a WebMessagePostData into the request body: an object
 * with source, method, params, id and resend, in that order. Each parameter is passed back through
 * the calling serializer, so the converters and settings registered there apply to it. ReadJson
 * returns null, and CanConvert accepts only the exact type WebMessagePostData, not its subclasses.
 */
using Newtonsoft.Json;
using GalsaNia.Core.WebServices;
using System;

namespace GalsaNia.Quatatia.WebServices.DataTransfer
{
    public class WebMessagePostDataConverter : JsonConverter
    {
        public WebMessagePostDataConverter()
            : base()
        {
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var webMessagePostData = (WebMessagePostData)value;
            // @params must hold an object[]; any other value makes this cast throw
            // InvalidCastException.
            var parameters = (object[])webMessagePostData.@params;

            writer.WriteStartObject();
            writer.WritePropertyName("source");
            writer.WriteValue(webMessagePostData.source);
            writer.WritePropertyName("method");
            writer.WriteValue(webMessagePostData.method);
            writer.WritePropertyName("params");
            writer.WriteStartArray();
            for (var i = 0; i < parameters.Length; i++)
            {
                serializer.Serialize(writer, parameters[i]);
            }
            writer.WriteEndArray();
            writer.WritePropertyName("id");
            writer.WriteValue(webMessagePostData.id);
            writer.WritePropertyName("resend");
            writer.WriteValue(webMessagePostData.resend);
            writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return null;
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(WebMessagePostData) == objectType;
        }
    }
}
