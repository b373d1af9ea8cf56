/*
 * Makes one named JSON-RPC call on a service and turns its reply into result or error events.
 * PrepareMessage must run before the message is queued; it sets content type and URL and stores a
 * WebMessagePostData with method, request id, service name and parameters. HandleResult first lets
 * PrehandleResult react to a server exception embedded in the reply. It then deserializes the
 * reply as JsonRpcResponse<T> and fires the result or an error. Every error and timeout also
 * publishes a TerminateGameMessage on the message bus.
 */
using GalsaNia.Quatatia.ValueObjects;

namespace GalsaNia.Quatatia.WebServices
{
    using System;
    using System.Linq;
    using GalsaNia.Core.Messages;
    using GalsaNia.Core.Service;
    using GalsaNia.Core.Utils;
    using GalsaNia.Core.WebServices;
    using GalsaNia.Core.WebServices.JsonRPC;
    using GalsaNia.Quatatia.Modules.Error;
    using GalsaNia.Quatatia.Modules.Notifications;
    using GalsaNia.Quatatia.Modules.Notifications.Messages;
    using GalsaNia.Quatatia.Services;
    using GalsaNia.Core.Gamebase.WebServices;
	using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using GalsaNia.Quatatia.WebServices.DataTransfer;

    public class UpJsonCall<T> : AsyncCall<T>
    {
        /// <summary>
        /// JSON-RPC method name written into the post data of each request.
        /// </summary>
        string Method;

        public UpJsonCall(BaseService service, string method)
            : base(service, string.Empty)
        {
            ContentType = "application/json; charset=utf-8";
            Method = method;
        }

        #region AsyncCall methods

        public override void HandleResult(WebMessage message, string resultText)
        {
            // A null reply fires neither a result nor an error.
            if (resultText == null)
            {
                return;
            }

            JsonRpcResponse<T> response;
            try
            {
                PrehandleResult(resultText);

                Logger.ResetTime();
                response = GalsaNia.Core.WebServices.RemoteServices.Converter.DeserializeObject<JsonRpcResponse<T>>(resultText);

                if (response == null)
                {
                    FireError(new WebError { message = "the response is empty, not deserializeable and/or wrong formatted:" + resultText });
                    return;
                }

                if (response.error != null)
                {
                    FireError(JsonRpcErrorToWebError(response.error));
                    return;
                }

                // Result handlers run inside the try, so an exception they throw is also reported
                // through FireError.
                FireResult(response.result);
            }
            catch (Exception ex)
            {
                // A NullReferenceException propagates to the caller; any other exception becomes
                // an error carrying the formatted exception text.
                if (ex is NullReferenceException)
                    throw;

                FireError(new WebError { message = ex.GetFormatted() });
            }
        }

        /// <returns>
        /// true if the result should be handled, false if the result should be ignored.
        /// </returns>
        protected virtual bool PrehandleResult(string resultText)
        {
            //workaround to check if there is an exception thrown
            if (resultText.Contains("exception"))
            {
                // The substring test matches "exception" anywhere in the text. The reply is
                // therefore parsed again as a raw token and acted on only if result is an object
                // with an "exception" key.
                var resultObj = GalsaNia.Core.WebServices.RemoteServices.Converter.DeserializeObject<JsonRpcResponse<JToken>>(resultText);

                if (resultObj.result is JObject && resultObj.result["exception"] != null)
                {
                    // A result of {"exception": {"message": "m", "forceRestart": true}} ends the
                    // game with message m and returns false. Without a true forceRestart, the
                    // error dialog shows the localized text followed by the exception JSON, and
                    // the method returns true.
                    if (resultObj.result["exception"]["forceRestart"] != null && resultObj.result["exception"]["forceRestart"].Value<bool>())
                    {
                        FireServerFault(new WebError { message = resultObj.result["exception"]["message"].ToString() });
                    }
                    else
                    {
                        ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowErrorMessage(this, Loca.Get("error_main_global_error_text") + ":\n" + resultObj.result["exception"].ToString()));
                        return true;

                    }

                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Publishes the termination first, then runs the base error handling.
        /// </summary>
        protected override void FireError(WebError error)
        {
            FireServerFault(error);
            base.FireError(error);
        }

        /// <summary>
        /// Publishes a timeout message and then a termination; the base timeout handling is not
        /// called.
        /// </summary>
        protected override void FireTimeout(WebError error)
        {
            FireServerTimeout(error);
        }

        protected void FireServerFault(WebError error =  null)
        {
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new TerminateGameMessage(this, TerminateError.CriticalCommunicationFault, error));
        }

        protected void FireServerTimeout(WebError error = null)
        {
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ServerTimeOutMessage(this));
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new TerminateGameMessage(this, TerminateError.CriticalCommunicationTimeout, error));
        }

        protected WebError JsonRpcErrorToWebError(JsonRpcError jsonRpcError)
        {
            return new WebError
            {
                message = jsonRpcError.message,
                data = jsonRpcError.data,
                code = jsonRpcError.code
            };
        }

        /// <summary>
        /// Prepares the message for sending. Has to be called before QueueMessage.
        /// </summary>
        public override void PrepareMessage(WebMessage message, params object[] parameters)
        {
            // The URL is resolved through the owning service, and originalParameters keeps the raw
            // arguments beside the built post data.
            message.contentType = ContentType;
            message.url = Service.BuildUrl(Url);
            message.originalParameters = parameters;

            message.currentPostData = buildPostData(message.requestId, parameters);

            // Runs last, after currentPostData has been assigned.
            message.BuildPostData();
        }

        /// <summary>
        /// Returns a new WebMessagePostData-object that contains the request data for a call to the web service method referenced by this Command-instance.
        /// </summary>
        /// <param name="parameters">The parameters to be passed to the web service method</param>
        private WebMessagePostData buildPostData(int requestId, params object[] parameters)
        {
            // These are the fields that WebMessagePostDataConverter writes, with resend left at
            // its default. For example, ParkService.GetCompleteParkOfUser(42) gives method
            // "getCompleteParkOfUser" and params [42].
            var data = new WebMessagePostData();
            data.method = Method;
            data.id = requestId;
            data.source = Service.Name;
            data.@params = parameters;

            return data;
        }
        #endregion
    }
}
