using System;
using System.Collections.Generic;
using System.Net;

namespace GalsaNia.Core.WebServices
{
    /// <summary>
    /// A method of a web service. It prepares the messages of its calls and, once the remote services hand
    /// them back answered, reads the result and passes it to its listeners (OnComplete), or the error (OnError).
    /// A call made with Call also passes its own answer to the handlers given there.
    /// </summary>
    public abstract class AsyncCall<T> : IAsyncCall
    {
        private readonly Dictionary<int, CallHandlers> _handlers = new Dictionary<int, CallHandlers>();
        private WebMessage _currentMessage;

        public event Action<T> OnComplete;
        public event Action<WebError> OnError;

        protected AsyncCall(BaseService service, string url)
        {
            Service = service;
            Url = url;
        }

        public BaseService Service { get; private set; }

        public string Url { get; private set; }

        public string ContentType { get; set; }

        /// <summary>
        /// Fills the message with the request of this method and the given parameters.
        /// </summary>
        public abstract void PrepareMessage(WebMessage message, params object[] parameters);

        /// <summary>
        /// Reads the answer of a message and fires its result or error.
        /// </summary>
        public abstract void HandleResult(WebMessage message, string resultText);

        /// <summary>
        /// Calls the method with the given parameters; onComplete/onError (either may be null) get the answer
        /// of this call only, besides the listeners of OnComplete/OnError.
        /// </summary>
        public void Call(Action<T> onComplete, Action<WebError> onError, params object[] parameters)
        {
            var remoteServices = Service.RemoteServices;
            var message = remoteServices.CreateMessage();
            PrepareMessage(message, parameters);
            if (onComplete != null || onError != null)
            {
                _handlers[message.requestId] = new CallHandlers { Complete = onComplete, Error = onError };
            }
            remoteServices.QueueMessage(this, message);
        }

        /// <summary>
        /// Takes back a message of this call once the queue has answered or given it up.
        /// </summary>
        public void Receive(WebMessage message)
        {
            _currentMessage = message;
            try
            {
                if (message.status == WebExceptionStatus.Success)
                {
                    HandleResult(message, message.result);
                }
                else if (message.status == WebExceptionStatus.Timeout)
                {
                    FireTimeout(new WebError { message = message.error, code = (int)message.status });
                }
                else
                {
                    FireError(new WebError { message = message.error, code = (int)message.status });
                }
            }
            finally
            {
                _handlers.Remove(message.requestId);
                _currentMessage = null;
            }
        }

        protected virtual void FireResult(T result)
        {
            var handlers = CurrentHandlers();
            if (handlers != null && handlers.Complete != null)
            {
                handlers.Complete(result);
            }
            if (OnComplete != null)
            {
                OnComplete(result);
            }
        }

        protected virtual void FireError(WebError error)
        {
            var handlers = CurrentHandlers();
            if (handlers != null && handlers.Error != null)
            {
                handlers.Error(error);
            }
            if (OnError != null)
            {
                OnError(error);
            }
        }

        /// <summary>
        /// The server did not answer in time; by default an error.
        /// </summary>
        protected virtual void FireTimeout(WebError error)
        {
            FireError(error);
        }

        private CallHandlers CurrentHandlers()
        {
            CallHandlers handlers;
            if (_currentMessage != null && _handlers.TryGetValue(_currentMessage.requestId, out handlers))
            {
                return handlers;
            }
            return null;
        }

        private class CallHandlers
        {
            public Action<T> Complete;
            public Action<WebError> Error;
        }
    }
}
