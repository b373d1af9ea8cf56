/*
 * Wraps one bus subscription: its message type, a delivery callback and its subscription order.
 * The bus deactivates the token on Unsubscribe. After that, Deliver calls nothing and Dispose does
 * not unsubscribe again.
 */
using System;

namespace GalsaNia.Core.Messages
{
    /// <summary>
    /// Handle of one subscription on a message bus; disposing it unsubscribes.
    /// </summary>
    public sealed class MessageSubscriptionToken : IDisposable
    {
        private readonly IMessageBus _bus;
        private readonly Type _messageType;
        private readonly Action<IMessage> _deliver;
        private bool _active = true;

        internal MessageSubscriptionToken(IMessageBus bus, Type messageType, Action<IMessage> deliver, long sequence)
        {
            _bus = bus;
            _messageType = messageType;
            _deliver = deliver;
            // Sequence comes from the bus's counter and orders handlers that were subscribed for
            // different matching types.
            Sequence = sequence;
        }

        /// <summary>
        /// The order of the subscription on its bus.
        /// </summary>
        internal long Sequence { get; private set; }

        public Type MessageType
        {
            get { return _messageType; }
        }

        public bool IsActive
        {
            get { return _active; }
        }

        internal void Deliver(IMessage message)
        {
            if (_active)
            {
                _deliver(message);
            }
        }

        internal void Deactivate()
        {
            _active = false;
        }

        public void Dispose()
        {
            // Once the token is inactive it no longer calls the bus, so a second Dispose, or a
            // Dispose after Unsubscribe, does nothing.
            if (_active)
            {
                _bus.Unsubscribe(this);
            }
        }
    }
}
