using System;

namespace GalsaNia.Core.Messages
{
    /// <summary>
    /// Publish/subscribe hub of the application's messages.
    /// </summary>
    public interface IMessageBus
    {
        MessageSubscriptionToken Subscribe<T>(Action<T> handler) where T : IMessage;

        void Unsubscribe(MessageSubscriptionToken token);

        void Publish<T>(T message) where T : IMessage;
    }
}
