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

        [JsonProperty("client_version")]
        public string ClientVersion { get; set; }

        [JsonProperty("language")]
        public string Language { get; set; }

        [JsonProperty("platform")]
        public string Platform { get; set; }

        [JsonProperty("hardware")]
        public string Hardware { get; set; }

        [JsonProperty("client_os")]
        public string ClientOs { get; set; }

        [JsonProperty("login_type")]
        public LoginType Logintype { get; set; }
    }
}
