using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;

namespace GalsaNia.Quatatia.Modules.Popularity
{
    /// <summary>
    /// The popularity of a park is the sum of what its entities grant (animals, decorations ...);
    /// every POPULARITY_PER_LEVEL points make one level, i.e. one more visitor. A change of the
    /// current park's popularity is told with a <see cref="PopularityChangedMessage"/>, once the park is complete
    /// (its paths too, where the visitors it brings are placed) and on every change after. After a new login (the
    /// service de-initialized, the park loaded anew into the same instance, whose paths stay initialized) it waits
    /// for the park to be complete again.
    /// </summary>
    public class PopularityManager : InitializableService, IPopularityManager
    {
        public const int POPULARITY_PER_LEVEL = 10;

        private readonly IInstanceManager _instanceManager;
        private VOPopularityLevel _level;
        private bool _parkComplete;

        public PopularityManager(IMessageBus messageBus, IInstanceManager instanceManager) : base(messageBus)
        {
            _instanceManager = instanceManager;
        }

        public IPopularityLevel PopularityLevel
        {
            get { return _level ?? CalcLevel(0); }
        }

        protected override void InitializeSelf()
        {
            AddSubscribtionForCleanup(_bus.Subscribe<EntitiesAddedMessage>(msg => Refresh()));
            AddSubscribtionForCleanup(_bus.Subscribe<EntitiesRemovedMessage>(msg => Refresh()));
            AddSubscribtionForCleanup(_bus.Subscribe<EntityPopularityChangedMessage>(msg => Refresh()));
            AddSubscribtionForCleanup(_bus.Subscribe<CompleteParkHandledMessage>(OnCompleteParkHandled));
            IsInitializedSelf = true;
        }

        protected override void DeInitializeSelf()
        {
            _level = null;
            _parkComplete = false;
        }

        public VOPopularityLevel CalcLevel(long popularity)
        {
            if (popularity < 0)
            {
                popularity = 0;
            }
            var level = (int)(popularity / POPULARITY_PER_LEVEL);
            return new VOPopularityLevel(popularity, level, (long)level * POPULARITY_PER_LEVEL, (long)(level + 1) * POPULARITY_PER_LEVEL);
        }

        /// <summary>The sum of the popularity granted by the entities of the instance.</summary>
        public int GetPopularityForInstance(Instance instance, bool ignoreNeed = false)
        {
            if (instance == null || instance.EntityManager == null)
            {
                return 0;
            }
            return instance.EntityManager.GetEntities()
                .SelectMany(each => each.GetModules<IPopularityGranter>())
                .Sum(each => each.Popularity);
        }

        private void OnCompleteParkHandled(CompleteParkHandledMessage msg)
        {
            _parkComplete = true;
            Refresh();
        }

        private void Refresh()
        {
            var current = _instanceManager.Current;
            if (current == null || !_parkComplete || !current.PathManager.Initialized)
            {
                return;
            }
            var level = CalcLevel(GetPopularityForInstance(current));
            if (_level != null && _level.Popularity == level.Popularity)
            {
                return;
            }
            _level = level;
            _bus.Publish(new PopularityChangedMessage(this, level, current.IsOwn));
        }
    }
}
