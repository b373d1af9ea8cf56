namespace GalsaNia.Core.WebServices
{
    /// <summary>
    /// An error of a web service call: a transport failure, a JSON-RPC error of the server or a result
    /// that could not be read.
    /// </summary>
    public class WebError
    {
        public int code;
        public string message;
        public object data;

        public override string ToString()
        {
            return "WebError " + code + ": " + message + (data != null ? " (" + data + ")" : string.Empty);
        }
    }
}
