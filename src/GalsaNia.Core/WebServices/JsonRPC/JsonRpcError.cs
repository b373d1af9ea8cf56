using Newtonsoft.Json.Linq;

namespace GalsaNia.Core.WebServices.JsonRPC
{
    /// <summary>
    /// The error member of a JSON-RPC response.
    /// </summary>
    public class JsonRpcError
    {
        public int code;
        public string message;
        public JToken data;
    }
}
