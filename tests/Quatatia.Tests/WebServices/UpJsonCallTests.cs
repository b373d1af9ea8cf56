/*
 * Tests how a JSON call made through the remote services builds its request and routes each kind
 * of answer: a result goes to OnComplete, an error answer goes to OnError and also ends the game,
 * and a timeout ends the game with no error. Each test builds a message with Send, then answers or
 * fails it on the fake queue and calls TimedUpdate, after which the lists filled by the handlers
 * are checked. The constructor installs a global service locator with a message bus, and Dispose
 * clears it.
 */
using System;
using System.Collections.Generic;
using System.Net;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Error;
using GalsaNia.Quatatia.User.DataTransfer;
using GalsaNia.Quatatia.WebServices;
using Xunit;

namespace Quatatia.Tests.WebServices
{
    /// <summary>
    /// xUnit does not run tests of one collection in parallel, which keeps tests from overlapping
    /// on the static ServiceLocator.Instance.
    /// </summary>
    [Collection("Engine loop")]
    public class UpJsonCallTests : IDisposable
    {
        private readonly FakeMessageQueue _queue = new FakeMessageQueue();
        private readonly RemoteServices _remote;
        private readonly UpJsonCall<ValidateLoginResponse> _login;
        private readonly List<ValidateLoginResponse> _results = new List<ValidateLoginResponse>();
        private readonly List<WebError> _errors = new List<WebError>();
        private readonly List<TerminateGameMessage> _terminations = new List<TerminateGameMessage>();
        private readonly List<ServerTimeOutMessage> _timeouts = new List<ServerTimeOutMessage>();

        public UpJsonCallTests()
        {
            var locator = new ServiceManager();
            locator.RegisterSingleton<IMessageBus, MessageBus>();
            // The locator is installed before RemoteServices is built, and the bus subscriptions
            // collect messages published while answers are processed.
            ServiceLocator.Instance = locator;
            var bus = locator.GetService<IMessageBus>();
            bus.Subscribe<TerminateGameMessage>(_terminations.Add);
            bus.Subscribe<ServerTimeOutMessage>(_timeouts.Add);

            _remote = new RemoteServices(_queue, new JsonDotNetConverter());
            _remote.EndPoint = "http://127.0.0.1:5080/";
            _login = new UpJsonCall<ValidateLoginResponse>(new BaseService(_remote, "user"), "loginAction");
            _login.OnComplete += _results.Add;
            _login.OnError += _errors.Add;
        }

        public void Dispose()
        {
            // Clearing the static locator keeps this bus and its subscriptions out of later tests.
            ServiceLocator.Instance = null;
        }

        /// <summary>
        /// The steps run in order: create the message, let the call fill it with the single
        /// parameter "device-1", then queue it so its answer is matched to this call.
        /// </summary>
        private WebMessage Send()
        {
            var message = _remote.CreateMessage();
            _login.PrepareMessage(message, "device-1");
            _remote.QueueMessage(_login, message);
            return message;
        }

        [Fact]
        public void TheRequestNamesServiceMethodParametersAndId()
        {
            var message = Send();

            Assert.Equal("http://127.0.0.1:5080/", message.url);
            Assert.Equal("application/json; charset=utf-8", message.contentType);
            // The id is taken from message.requestId, so it varies between runs.
            Assert.Equal("{\"source\":\"user\",\"method\":\"loginAction\",\"params\":[\"device-1\"],\"id\":" + message.requestId + ",\"resend\":false}", message.postData);
        }

        [Fact]
        public void TheResultOfTheAnswerIsReadIntoTheCallsType()
        {
            var message = Send();
            // The answer echoes the request id, and its fields Auth, loca and server_time are
            // expected in Auth, PreLoginLoca and ServerTime.
            _queue.Answer(message, "{\"id\":" + message.requestId + ",\"result\":{\"Auth\":\"1\",\"loca\":{\"general_error\":\"Error\"},\"server_time\":\"2026-12-10T18:00:00Z\"}}");
            _remote.TimedUpdate(0.1f);

            var result = Assert.Single(_results);
            Assert.Equal("1", result.Auth);
            Assert.Equal("Error", result.PreLoginLoca["general_error"]);
            // Both sides are compared in UTC, so the test does not depend on the local time zone.
            Assert.Equal(new DateTime(2026, 12, 10, 18, 0, 0, DateTimeKind.Utc), result.ServerTime.ToUniversalTime());
            Assert.Empty(_errors);
            Assert.Empty(_terminations);
        }

        [Fact]
        public void AnErrorAnswerIsACriticalCommunicationFault()
        {
            var message = Send();
            _queue.Answer(message, "{\"id\":" + message.requestId + ",\"error\":{\"code\":-2,\"message\":\"not logged in\"}}");
            _remote.TimedUpdate(0.1f);

            Assert.Empty(_results);
            var error = Assert.Single(_errors);
            Assert.Equal(-2, error.code);
            Assert.Equal("not logged in", error.message);
            var termination = Assert.Single(_terminations);
            Assert.Equal(TerminateError.CriticalCommunicationFault, termination.ErrorType);
            // The termination carries the same error object that was passed to OnError.
            Assert.Same(error, termination.Error);
        }

        [Fact]
        public void ATimeoutTellsTheGameTheServerIsAwayAndEndsItWithoutAnError()
        {
            var message = Send();
            _queue.Fail(message, WebExceptionStatus.Timeout, "no answer");
            _remote.TimedUpdate(0.1f);

            Assert.Empty(_errors);
            Assert.False(Assert.Single(_timeouts).ConnectionEstablished);
            Assert.Equal(TerminateError.CriticalCommunicationTimeout, Assert.Single(_terminations).ErrorType);
        }
    }
}
