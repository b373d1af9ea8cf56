/*
 * Records every sent message in Sent and hands out only the messages the test has answered or
 * failed, in the order of those calls, so a test controls exactly what RemoteServices receives and
 * when. Reset only counts its calls, and the timeout and session properties just keep what is set.
 */
using System.Collections.Generic;
using System.Net;
using GalsaNia.Core.WebServices;

namespace Quatatia.Tests.WebServices
{
    /// <summary>
    /// A message queue that keeps what is sent; the test answers the messages by hand.
    /// </summary>
    public class FakeMessageQueue : IWebMessageQueue
    {
        private readonly Queue<WebMessage> _received = new Queue<WebMessage>();

        public readonly List<WebMessage> Sent = new List<WebMessage>();
        public int Resets;

        public int Timeout { get; set; }
        public int MaxTimeout { get; set; }
        public bool DebugSession { get; set; }
        public string SessionId { get; set; }

        public void Init()
        {
        }

        public void Send(WebMessage msg)
        {
            Sent.Add(msg);
        }

        public bool HasNewMessages()
        {
            return _received.Count > 0;
        }

        public WebMessage Receive()
        {
            // Queue.Dequeue throws on an empty queue, so callers check HasNewMessages first.
            return _received.Dequeue();
        }

        public void Reset()
        {
            Resets++;
        }

        /// <summary>
        /// Writes onto the sent message itself, so the object later received is the same one the
        /// call sent.
        /// </summary>
        public void Answer(WebMessage message, string result)
        {
            message.result = result;
            message.status = WebExceptionStatus.Success;
            _received.Enqueue(message);
        }

        /// <summary>
        /// The status is whatever the test passes; RemoteServicesTests expects it to come back as
        /// the error's code.
        /// </summary>
        public void Fail(WebMessage message, WebExceptionStatus status, string error)
        {
            message.error = error;
            message.status = status;
            _received.Enqueue(message);
        }
    }
}
