/*
 * Wraps three remote calls of the "util" service. Each public method creates a message, lets its
 * call object prepare it with the arguments and queues it. None of the methods returns a result.
 */
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices.DataTransfer;

namespace GalsaNia.Quatatia.WebServices
{
    /// <summary>
    /// The server's util service: the date of the last recache and the localization table.
    /// </summary>
    public class UtilService : BaseService
    {
        /// <summary>
        /// Each call object is named after its server method and is used both to prepare and to
        /// queue that method's message.
        /// </summary>
        public UpJsonCall<int> getLastRecacheDate;
        public UpJsonCall<GetLocalizationTableResponse> getLocalizationPart;
        public UpJsonCall<GetLocalizationResponse> getLocalization;

        public UtilService(IRemoteServices remoting)
            : base(remoting, "util")
        {
            getLastRecacheDate = new UpJsonCall<int>(this, "getLastRecacheDate");
            getLocalizationPart = new UpJsonCall<GetLocalizationTableResponse>(this, "getLocalizationPart");
            getLocalization = new UpJsonCall<GetLocalizationResponse>(this, "getLocalization");
        }

        public void GetLastRecacheDate()
        {
            var message = RemoteServices.CreateMessage();
            getLastRecacheDate.PrepareMessage(message);
            RemoteServices.QueueMessage(getLastRecacheDate, message);
        }

        /// <summary>
        /// Asks for up to count entries of the localization table, from the entry offset on.
        /// </summary>
        public void GetLocalizationPart(int count, int offset)
        {
            var message = RemoteServices.CreateMessage();
            // The arguments go in the order count, then offset; for example, count 100 with offset
            // 200 asks for entries 200 to 299.
            getLocalizationPart.PrepareMessage(message, count, offset);
            RemoteServices.QueueMessage(getLocalizationPart, message);
        }

        public void GetLocalization(string key)
        {
            var message = RemoteServices.CreateMessage();
            // The key is sent in the request's hash field.
            getLocalization.PrepareMessage(message, new GetLocalizationRequest { hash = key });
            RemoteServices.QueueMessage(getLocalization, message);
        }
    }
}
