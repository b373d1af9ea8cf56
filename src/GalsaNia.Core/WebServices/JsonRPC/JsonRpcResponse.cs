namespace GalsaNia.Core.WebServices.JsonRPC
{
    /// <summary>
    /// A JSON-RPC response: the result of the call, or its error, for the request of the same id.
    /// </summary>
    public class JsonRpcResponse<T>
    {
        public T result;
        public JsonRpcError error;
        public int id;
    }
}
