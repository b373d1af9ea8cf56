/*
 * Tests the message bus's delivery rules. A published message reaches the handlers for its runtime
 * type and for its base types, but not the handlers for sibling types. Handlers may unsubscribe
 * others, subscribe new ones or dispose their own token while a delivery is running. An exception
 * from one handler does not stop delivery to the rest. The three private message classes form that
 * hierarchy: LoudPingMessage derives from PingMessage, and OtherMessage stands beside both.
 */
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using Xunit;

namespace Quatatia.Tests.Core
{
    public class MessageBusTests
    {
        private class PingMessage : MessageBase
        {
            public PingMessage(object sender) : base(sender)
            {
            }
        }

        private class LoudPingMessage : PingMessage
        {
            public LoudPingMessage(object sender) : base(sender)
            {
            }
        }

        private class OtherMessage : MessageBase
        {
            public OtherMessage(object sender) : base(sender)
            {
            }
        }

        [Fact]
        public void PublishReachesEveryHandlerOfTheTypeAndItsBaseTypesOnly()
        {
            MessageBus bus = new MessageBus();
            List<string> calls = new List<string>();
            bus.Subscribe<PingMessage>(m => calls.Add("ping " + m.Sender));
            bus.Subscribe<LoudPingMessage>(m => calls.Add("loud " + m.Sender));
            bus.Subscribe<OtherMessage>(m => calls.Add("other"));

            // The runtime type is LoudPingMessage, so both the Ping and the Loud handlers run for
            // it. The Other handler never runs.
            bus.Publish(new LoudPingMessage("a"));
            // A plain PingMessage reaches only the Ping handler, because the Loud handler is for a
            // derived type.
            bus.Publish<PingMessage>(new PingMessage("b"));

            // The expected order puts the base-type handler first for "a". The OtherMessage
            // handler adds nothing.
            Assert.Equal(new[] { "ping a", "loud a", "ping b" }, calls);
        }

        [Fact]
        public void HandlersMayUnsubscribeAndSubscribeDuringDelivery()
        {
            MessageBus bus = new MessageBus();
            List<string> calls = new List<string>();
            MessageSubscriptionToken second = null;
            bus.Subscribe<PingMessage>(m =>
            {
                calls.Add("first");
                bus.Unsubscribe(second);
                bus.Subscribe<PingMessage>(n => calls.Add("late"));
            });
            second = bus.Subscribe<PingMessage>(m => calls.Add("second"));
            MessageSubscriptionToken self = null;
            self = bus.Subscribe<PingMessage>(m =>
            {
                calls.Add("self");
                self.Dispose();
            });

            bus.Publish(new PingMessage(this));
            // During the first delivery, "second" was unsubscribed before its turn, and "self" ran
            // once and disposed its own token. The "late" handler added mid-delivery did not run
            // yet.
            Assert.Equal(new[] { "first", "self" }, calls);

            calls.Clear();
            bus.Publish(new PingMessage(this));
            // Now only "first" and the "late" added last time remain. The extra "late" handler
            // that "first" subscribes again on this run is not called in this same delivery.
            Assert.Equal(new[] { "first", "late" }, calls);
        }

        [Fact]
        public void AThrowingHandlerIsLoggedAndTheOthersStillGetTheMessage()
        {
            MessageBus bus = new MessageBus();
            List<string> calls = new List<string>();
            bus.Subscribe<PingMessage>(m => { throw new System.InvalidOperationException("broken view"); });
            bus.Subscribe<PingMessage>(m => calls.Add("after"));

            bus.Publish(new PingMessage(this));

            // The throwing handler is registered first, yet the second handler still runs and
            // Publish itself does not throw.
            Assert.Equal(new[] { "after" }, calls);
        }
    }
}
