/*
 * Serialization surrogate that stores a JObject as its JSON text under the key "value" and
 * rebuilds it by parsing that text.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json.Linq;

internal sealed class JObjectSerializationSurrogate : ISerializationSurrogate
{
    // Method called to serialize a JObject object
    public void GetObjectData(Object obj, SerializationInfo info, StreamingContext context)
    {
        var jObject = (JObject)obj;

        info.AddValue("value", jObject.ToString());
    }

    // Method called to deserialize a JObject object
    public Object SetObjectData(Object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
    {
        var jObject = (JObject)obj;

        string jObjectString = (string)info.GetValue("value", typeof(string));

        // The incoming object is replaced by a newly parsed JObject, so callers must use the
        // return value.
        jObject = JObject.Parse(jObjectString);

        return jObject;
    }
}
