namespace GalsaNia.Core.WebServices
{
    /// <summary>
    /// A web service of the server (user, park, friends ...): its calls are sent through the remote services
    /// to the configured endpoint, naming the service as their source.
    /// </summary>
    public class BaseService
    {
        public BaseService(IRemoteServices remoting, string name)
        {
            RemoteServices = remoting;
            Name = name;
        }

        public IRemoteServices RemoteServices { get; private set; }

        public string Name { get; private set; }

        /// <summary>
        /// The address of a call: the configured endpoint, followed by the call's own path if it has one.
        /// </summary>
        public string BuildUrl(string url)
        {
            var endPoint = RemoteServices.EndPoint ?? string.Empty;
            if (string.IsNullOrEmpty(url))
            {
                return endPoint;
            }
            return endPoint.TrimEnd('/') + "/" + url.TrimStart('/');
        }
    }
}
