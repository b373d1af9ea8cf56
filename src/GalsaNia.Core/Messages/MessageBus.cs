using System;
using System.Collections.Generic;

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
        private readonly List<MessageSubscriptionToken> _subscriptions = new List<MessageSubscriptionToken>();

        public MessageSubscriptionToken Subscribe<T>(Action<T> handler) where T : IMessage
        {
            if (handler == null)
            {
                throw new ArgumentNullException("handler");
            }
            MessageSubscriptionToken token = new MessageSubscriptionToken(this, typeof(T), m => handler((T)m));
            _subscriptions.Add(token);
            return token;
        }

        public void Unsubscribe(MessageSubscriptionToken token)
        {
            if (token == null)
            {
                return;
            }
            token.Deactivate();
            _subscriptions.Remove(token);
        }

        public void Publish<T>(T message) where T : IMessage
        {
            if (message == null)
            {
                return;
            }
            Type type = message.GetType();
            MessageSubscriptionToken[] current = _subscriptions.ToArray();
            foreach (MessageSubscriptionToken token in current)
            {
                if (token.IsActive && token.MessageType.IsAssignableFrom(type))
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
    }
}
