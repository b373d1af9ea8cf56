using System;

namespace GalsaNia.Core.Util
{
    /// <summary>
    /// Reads an enum value from its name (as the server and the templates write it).
    /// </summary>
    public static class EnumConverter<T> where T : struct, Enum
    {
        public static T Convert(string value, bool ignoreCase = false)
        {
            return (T)Enum.Parse(typeof(T), value.Trim(), ignoreCase);
        }
    }
}
