namespace GalsaNia.Core.WebServices
{
    /// <summary>
    /// The body of a JSON-RPC request: the service (source) and method called, its parameters, the request id
    /// and whether it is sent again.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(GalsaNia.Quatatia.WebServices.DataTransfer.WebMessagePostDataConverter))]
    public class WebMessagePostData
    {
        public string source;
        public string method;
        public object @params;
        public int id;
        public bool resend;
    }
}
