using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Messages;

namespace GalsaNia.Core.Application
{
    /// <summary>
    /// Base of the application's services. <see cref="InitializeSelf"/> does the service's own start-up and sets
    /// <see cref="IsInitializedSelf"/> once it is done (maybe later, when its data has arrived); the service is
    /// initialized when it and its <see cref="Dependencies"/> are. On de-initialization <see cref="DeInitializeSelf"/>
    /// runs and the subscriptions registered with <see cref="AddSubscribtionForCleanup"/> are dropped.
    /// </summary>
    public abstract class InitializableService : IInitializableService
    {
        protected readonly IMessageBus _bus;

        private readonly List<MessageSubscriptionToken> _cleanupTokens = new List<MessageSubscriptionToken>();

        protected InitializableService(IMessageBus bus)
        {
            _bus = bus;
        }

        public virtual int PriorityNum
        {
            get { return 0; }
        }

        /// <summary>
        /// The initializables that must be initialized before this service is.
        /// </summary>
        protected virtual IEnumerable<IInitializable> Dependencies
        {
            get { return Enumerable.Empty<IInitializable>(); }
        }

        public bool IsInitializedSelf { get; protected set; }

        public bool DependenciesInitialized
        {
            get { return Dependencies.All(d => d == null || d.IsInitialized); }
        }

        public bool IsInitialized
        {
            get { return IsInitializedSelf && DependenciesInitialized; }
        }

        public void Initialize()
        {
            InitializeSelf();
        }

        public void DeInitialize()
        {
            DeInitializeSelf();
            foreach (MessageSubscriptionToken token in _cleanupTokens)
            {
                _bus.Unsubscribe(token);
            }
            _cleanupTokens.Clear();
            IsInitializedSelf = false;
        }

        protected abstract void InitializeSelf();

        protected abstract void DeInitializeSelf();

        /// <summary>
        /// Keeps a subscription to be dropped when the service is de-initialized.
        /// </summary>
        protected void AddSubscribtionForCleanup(MessageSubscriptionToken token)
        {
            if (token != null)
            {
                _cleanupTokens.Add(token);
            }
        }
    }
}
