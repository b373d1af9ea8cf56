/*
 * Tests the routing inside RemoteServices using the recording queue: Configure sets the endpoint
 * and the queue's timeouts, answers arriving in any order reach both the OnComplete listeners and
 * the handler of the call that sent them, a failed message becomes a WebError, and ResetQueueTries
 * sends a timed-out message once more. Nothing is delivered until TimedUpdate runs, so each test
 * answers or fails a message and then calls it. The NumberCall keeps JSON parsing out of the
 * results.
 */
using System.Collections.Generic;
using System.Net;
using GalsaNia.Core.Service;
using GalsaNia.Core.WebServices;
using Xunit;

namespace Quatatia.Tests.WebServices
{
    public class RemoteServicesTests
    {
        /// <summary>
        /// A call whose answer is a number in plain text, so that the routing of the framework is seen alone.
        /// </summary>
        private class NumberCall : AsyncCall<int>
        {
            public NumberCall(BaseService service)
                : base(service, "number")
            {
            }

            public override void PrepareMessage(WebMessage message, params object[] parameters)
            {
                message.url = Service.BuildUrl(Url);
                message.currentPostData = new WebMessagePostData { source = Service.Name, method = "number", id = message.requestId, @params = parameters };
                message.BuildPostData();
            }

            public override void HandleResult(WebMessage message, string resultText)
            {
                int number;
                if (int.TryParse(resultText, out number))
                {
                    FireResult(number);
                }
                else
                {
                    FireError(new WebError { message = "not a number: " + resultText });
                }
            }
        }

        private class Config : IConfig
        {
            /// <summary>
            /// Answers config lookups from a dictionary; an unknown path gives null.
            /// </summary>
            private readonly Dictionary<string, string> _values;

            public Config(Dictionary<string, string> values)
            {
                _values = values;
            }

            public bool HasValue(string path)
            {
                return _values.ContainsKey(path);
            }

            public string GetValue(string path)
            {
                string value;
                return _values.TryGetValue(path, out value) ? value : null;
            }
        }

        private readonly FakeMessageQueue _queue = new FakeMessageQueue();
        private readonly RemoteServices _remote;
        private readonly NumberCall _call;

        public RemoteServicesTests()
        {
            _remote = new RemoteServices(_queue, new JsonDotNetConverter());
            // The endpoint sits under remote/endpoint, and both timeouts are given as strings.
            _remote.Configure(new Config(new Dictionary<string, string>
            {
                { "remote/endpoint", "http://127.0.0.1:5080/" },
                { "timeout", "20" },
                { "maxTimeout", "30" }
            }));
            _call = new NumberCall(new BaseService(_remote, "util"));
        }

        [Fact]
        public void ConfigureSetsTheEndpointTheCallsPostToAndTheQueueTimeouts()
        {
            // Null callbacks are allowed; the extra arguments become the params array.
            _call.Call(null, null, 1, "two");

            var sent = Assert.Single(_queue.Sent);
            // The call's "number" path is appended to the configured endpoint.
            Assert.Equal("http://127.0.0.1:5080/number", sent.url);
            // The post data is written with its fields in this order, and resend is false on a
            // first send.
            Assert.Equal("{\"source\":\"util\",\"method\":\"number\",\"params\":[1,\"two\"],\"id\":" + sent.requestId + ",\"resend\":false}", sent.postData);
            // The timeout strings from the config reach the queue as numbers.
            Assert.Equal(20, _queue.Timeout);
            Assert.Equal(30, _queue.MaxTimeout);
        }

        [Fact]
        public void AnAnsweredMessageGoesToTheListenersAndToTheHandlerOfItsOwnCall()
        {
            var heard = new List<int>();
            var ownFirst = new List<int>();
            var ownSecond = new List<int>();
            // A listener on OnComplete hears every result of this call object, whichever Call
            // started it.
            _call.OnComplete += heard.Add;
            _call.Call(ownFirst.Add, null);
            _call.Call(ownSecond.Add, null);

            // Answered in reverse order: the second message first.
            _queue.Answer(_queue.Sent[1], "42");
            _queue.Answer(_queue.Sent[0], "7");
            // Answers are delivered only during TimedUpdate.
            Assert.Empty(heard);
            _remote.TimedUpdate(0.1f);

            // Listeners hear results in the order the answers were queued, 42 then 7, while each
            // per-call handler gets only its own message's value.
            Assert.Equal(new[] { 42, 7 }, heard);
            Assert.Equal(new[] { 7 }, ownFirst);
            Assert.Equal(new[] { 42 }, ownSecond);
        }

        [Fact]
        public void AFailedMessageFiresTheErrorWithTheQueuesReason()
        {
            var errors = new List<WebError>();
            var results = new List<int>();
            _call.OnError += errors.Add;
            _call.Call(results.Add, null);

            // The failure must become a WebError that carries the queue's error text, with the
            // status as its code.
            _queue.Fail(_queue.Sent[0], WebExceptionStatus.RequestCanceled, "connection refused");
            _remote.TimedUpdate(0.1f);

            Assert.Empty(results);
            var error = Assert.Single(errors);
            Assert.Equal("connection refused", error.message);
            Assert.Equal((int)WebExceptionStatus.RequestCanceled, error.code);
        }

        [Fact]
        public void ATimedOutMessageIsSentAgainWhenTheQueueTriesAreReset()
        {
            var errors = new List<WebError>();
            var results = new List<int>();
            _call.OnError += errors.Add;
            _call.OnComplete += results.Add;
            _call.Call(null, null);
            var message = _queue.Sent[0];

            // A timeout first fires the error like any other failure.
            _queue.Fail(message, WebExceptionStatus.Timeout, "no answer");
            _remote.TimedUpdate(0.1f);
            Assert.Single(errors);

            // ResetQueueTries resets the queue and sends the timed-out message again, as the same
            // object, now marked with resend true.
            _remote.ResetQueueTries();
            Assert.Equal(1, _queue.Resets);
            Assert.Equal(2, _queue.Sent.Count);
            Assert.Same(message, _queue.Sent[1]);
            Assert.Contains("\"resend\":true", message.postData);

            // The answer to the resent message reaches the listener as usual.
            _queue.Answer(message, "5");
            _remote.TimedUpdate(0.1f);
            Assert.Equal(new[] { 5 }, results);

            // Once answered, the message is no longer kept for resending, so a second reset sends
            // nothing.
            _remote.ResetQueueTries();
            Assert.Equal(2, _queue.Sent.Count);
        }
    }
}
