using System;
using System.Runtime.Serialization;
using Newtonsoft.Json.Linq;

internal sealed class JArraySerializationSurrogate : ISerializationSurrogate
{
    // Method called to serialize a JArray object
    public void GetObjectData(Object obj, SerializationInfo info, StreamingContext context)
    {
        var jArray = (JArray)obj;

        // The array is stored as its JSON text under the single key "value", which SetObjectData
        // reads back.
        info.AddValue("value", jArray.ToString());
    }

    // Method called to deserialize a JArray object
    public Object SetObjectData(Object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
    {
        var jArray = (JArray)obj;

        string jArrayString = (string)info.GetValue("value", typeof(string));

        // The passed-in obj is replaced by a freshly parsed array, so only the returned object
        // carries the data.
        jArray = JArray.Parse(jArrayString);

        return jArray;
    }
}
