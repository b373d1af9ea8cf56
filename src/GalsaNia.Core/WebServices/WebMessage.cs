using System.Net;

namespace GalsaNia.Core.WebServices
{
    /// <summary>
    /// One request to the server and, once the message queue has sent it, its answer.
    /// </summary>
    public class WebMessage
    {
        public int requestId;
        public string url;
        public string contentType;
        public object[] originalParameters;
        public WebMessagePostData currentPostData;
        public string postData;
        public int tries;
        public string result;
        public string error;
        public WebExceptionStatus status;

        /// <summary>
        /// The call that handles the answer; set when the message is queued.
        /// </summary>
        public IAsyncCall call;

        /// <summary>
        /// Serializes the current post data into the text that is sent.
        /// </summary>
        public void BuildPostData()
        {
            postData = RemoteServices.Converter.SerializeObject(currentPostData);
        }
    }
}
