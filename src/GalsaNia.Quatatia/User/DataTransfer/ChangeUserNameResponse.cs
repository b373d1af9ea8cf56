using Newtonsoft.Json;

namespace GalsaNia.Quatatia.User.DataTransfer
{
    /// <summary>
    /// The server's answer to a change of the user name; State "user_exists" when the name is taken.
    /// </summary>
    public class ChangeUserNameResponse
    {
        [JsonProperty("success")]
        public bool Success { get; set; }

        [JsonProperty("state")]
        public string State { get; set; }

        [JsonProperty("username")]
        public string Username { get; set; }
    }
}
