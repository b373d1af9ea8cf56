using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GalsaNia.Quatatia.User
{
    /// <summary>
    /// The role of a user account on the server.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum UserRole
    {
        User,
        Tester,
        Admin
    }
}
