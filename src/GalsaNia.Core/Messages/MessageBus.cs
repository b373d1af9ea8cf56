using System;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Core.Messages
{
    /// <summary>
    /// The application's message bus. A published message reaches every handler subscribed for its type
    /// or for one of its base types, in the order of subscription. Handlers may subscribe, unsubscribe and
    /// publish while a message is being delivered: a handler unsubscribed meanwhile is not called any more,
    /// one subscribed meanwhile gets the next messages. A handler that throws is logged and the others are still called.
    /// </summary>
    public class MessageBus : IMessageBus
    {
        private readonly Dictionary<Type, List<MessageSubscriptionToken>> _subscriptions = new Dictionary<Type, List<MessageSubscriptionToken>>();

        // for each type of message published: the subscribed types it is delivered to
        private readonly Dictionary<Type, Type[]> _receivingTypes = new Dictionary<Type, Type[]>();

        private long _sequence;

        public MessageSubscriptionToken Subscribe<T>(Action<T> handler) where T : IMessage
        {
            if (handler == null)
            {
                throw new ArgumentNullException("handler");
            }
            MessageSubscriptionToken token = new MessageSubscriptionToken(this, typeof(T), m => handler((T)m), _sequence++);
            List<MessageSubscriptionToken> tokens;
            if (!_subscriptions.TryGetValue(typeof(T), out tokens))
            {
                tokens = new List<MessageSubscriptionToken>();
                _subscriptions.Add(typeof(T), tokens);
                _receivingTypes.Clear();
            }
            tokens.Add(token);
            return token;
        }

        public void Unsubscribe(MessageSubscriptionToken token)
        {
            if (token == null)
            {
                return;
            }
            token.Deactivate();
            List<MessageSubscriptionToken> tokens;
            if (_subscriptions.TryGetValue(token.MessageType, out tokens))
            {
                tokens.Remove(token);
            }
        }

        public void Publish<T>(T message) where T : IMessage
        {
            if (message == null)
            {
                return;
            }
            foreach (MessageSubscriptionToken token in Receivers(message.GetType()))
            {
                if (token.IsActive)
                {
                    try
                    {
                        token.Deliver(message);
                    }
                    catch (Exception e)
                    {
                        UnityEngine.Debug.LogException(e);
                    }
                }
            }
        }

        /// <summary>
        /// The subscriptions a message of the type goes to, as they are now, in the order of subscription.
        /// </summary>
        private MessageSubscriptionToken[] Receivers(Type messageType)
        {
            Type[] types;
            if (!_receivingTypes.TryGetValue(messageType, out types))
            {
                types = _subscriptions.Keys.Where(t => t.IsAssignableFrom(messageType)).ToArray();
                _receivingTypes.Add(messageType, types);
            }
            if (types.Length == 1)
            {
                return _subscriptions[types[0]].ToArray();
            }
            return types.SelectMany(t => _subscriptions[t]).OrderBy(t => t.Sequence).ToArray();
        }
    }
}
