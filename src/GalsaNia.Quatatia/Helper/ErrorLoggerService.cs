/*
 * Turns each reported error into a call to the "logError" method of the "error" service and hands
 * it to RemoteServices to queue instead of sending it at once. ErrorLogger is the caller shown,
 * and it caps how many errors reach this class.
 */
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices;

namespace GalsaNia.Quatatia.Helper
{
    /// <summary>
    /// Sends the client's errors to the game server ("error" service).
    /// </summary>
    public class ErrorLoggerService : BaseService
    {
        public UpJsonCall<bool> logError;

        public ErrorLoggerService(IRemoteServices remoting)
            : base(remoting, "error")
        {
            logError = new UpJsonCall<bool>(this, "logError");
        }

        public void LogError(string type, string message)
        {
            var msg = RemoteServices.CreateMessage();
            // The error's type and its message become the call's two parameters, in that order.
            logError.PrepareMessage(msg, type, message);
            RemoteServices.QueueMessage(logError, msg);
        }
    }
}
