/*
 * Numbers each new message, attaches its call and passes it to the message queue. Each timed
 * update drains the answered messages and hands each one back to its call. Messages that return
 * with Timeout status are also kept, and ResetQueueTries resets the queue and sends them again
 * from a fresh start. The JSON converter is static and shared by all instances and by
 * WebMessage.BuildPostData.
 */
using System.Collections.Generic;
using System.Net;
using GalsaNia.Core.Application;
using GalsaNia.Core.Service;

namespace GalsaNia.Core.WebServices
{
    /// <summary>
    /// Sends the messages of the web service calls through the message queue to the configured endpoint and,
    /// every update, hands the answered ones back to their calls.
    /// </summary>
    public class RemoteServices : IRemoteServices, IUpdatable, IConfigurable
    {
        /// <summary>
        /// Shared by every instance. The getter creates a Json.NET converter when none is set.
        /// </summary>
        private static IJsonConverter _converter;

        private readonly IWebMessageQueue _queue;
        private readonly List<WebMessage> _givenUp = new List<WebMessage>();
        /// <summary>
        /// Request ids start at 1 and rise by one per message on this instance. AsyncCall keys its
        /// per-call handlers by them.
        /// </summary>
        private int _lastRequestId;

        public RemoteServices(IWebMessageQueue queue, IJsonConverter converter)
        {
            _queue = queue;
            // The most recently built instance sets the converter for all messages. A null
            // argument leaves the lazy default in effect.
            Converter = converter;
            _queue.Init();
        }

        /// <summary>
        /// The JSON converter of all web service data.
        /// </summary>
        public static IJsonConverter Converter
        {
            get
            {
                if (_converter == null)
                {
                    _converter = new JsonDotNetConverter();
                }
                return _converter;
            }
            set
            {
                _converter = value;
            }
        }

        public string EndPoint { get; set; }

        public void Configure(IConfig config)
        {
            // Taken as is and may be null; BaseService.BuildUrl treats null as empty.
            EndPoint = config.GetValue("remote/endpoint");

            int timeout;
            // A value that does not parse as an integer keeps the queue's current setting. For
            // example "30" sets 30, while "30s" leaves it.
            if (int.TryParse(config.GetValue("timeout"), out timeout))
            {
                _queue.Timeout = timeout;
            }
            if (int.TryParse(config.GetValue("maxTimeout"), out timeout))
            {
                _queue.MaxTimeout = timeout;
            }

            bool debugSession;
            // False unless the value parses as true.
            _queue.DebugSession = bool.TryParse(config.GetValue("debug/debugsession"), out debugSession) && debugSession;
            _queue.SessionId = config.GetValue("debug/sessionid");
        }

        public WebMessage CreateMessage()
        {
            _lastRequestId++;
            return new WebMessage { requestId = _lastRequestId };
        }

        public void QueueMessage(IAsyncCall call, WebMessage message)
        {
            // The call travels with the message, so TimedUpdate can route the answer without a
            // lookup.
            message.call = call;
            _queue.Send(message);
        }

        public void ResetQueueTries()
        {
            _queue.Reset();

            // Copying and clearing first means each given-up message is resent once here and
            // rejoins the list only if it times out again.
            var givenUp = new List<WebMessage>(_givenUp);
            _givenUp.Clear();
            foreach (var message in givenUp)
            {
                // Tries, result and error are reset, and the post data is marked resent and
                // serialized again.
                message.tries = 0;
                message.result = null;
                message.error = null;
                message.currentPostData.resend = true;
                message.BuildPostData();
                _queue.Send(message);
            }
        }

        public void SetUpdater(IUpdater updater)
        {
            updater.AddUpdatable(this);
        }

        public bool TimedUpdate(float dtime)
        {
            while (_queue.HasNewMessages())
            {
                var message = _queue.Receive();
                // A timed-out message is kept for a later retry and is still handed to its call
                // now, which fires its timeout.
                if (message.status == WebExceptionStatus.Timeout)
                {
                    _givenUp.Add(message);
                }
                // Messages without a call are drained and dropped.
                if (message.call != null)
                {
                    message.call.Receive(message);
                }
            }
            return true;
        }
    }
}
