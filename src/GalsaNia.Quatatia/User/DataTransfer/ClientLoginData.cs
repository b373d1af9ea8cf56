/*
 * Data object sent on login. The converter on the enum writes the login kind as its member name,
 * for example "freshinstall", not as a number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GalsaNia.Quatatia.User.DataTransfer
{
    /// <summary>
    /// What the client tells the server about itself on login.
    /// </summary>
    public class ClientLoginData
    {
        [JsonConverter(typeof(StringEnumConverter))]
        public enum LoginType
        {
            standard,
            freshinstall,
            forcenew
        }

        public string ClientVersion { get; set; }

        public string Language { get; set; }

        public string Platform { get; set; }

        public string Hardware { get; set; }

        public string ClientOs { get; set; }

        public LoginType Logintype { get; set; }
    }
}
