using System.Collections.Generic;

namespace JsonWorkaround
{
    /// <summary>
    /// A JSON object read as plain values: member name to value.
    /// </summary>
    public class JsonObject : Dictionary<string, object>
    {
    }

    /// <summary>
    /// A JSON array read as plain values.
    /// </summary>
    public class JsonArray : List<object>
    {
    }
}
