/*
 * Keeps the number of visitor entities in the park in line with the popularity level. On a
 * popularity change for the own park, the level becomes CurrentVisitors, the target count; the
 * first such change after the Visitors feature is unlocked spawns that many visitors at random
 * path spots. Changes for other parks spawn visitors there at once. Each game tick while Visitors
 * is unlocked spawns one queued ticket-office visitor and sends visitors home while more are
 * counted than the target. _visitorCount counts the visitors this manager has added minus those
 * sent home.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Agents.Behaviours;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Friends.FriendVisitors;
using GalsaNia.Quatatia.Modules.Popularity;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Unlocking;
using GalsaNia.Quatatia.Modules.Visitors;
using GalsaNia.Quatatia.Modules.Visitors.Desires;
using GalsaNia.Quatatia.Modules.Visitors.Movement;
using GalsaNia.Quatatia.Modules.PathNetwork;
using UnityEngine;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Visitors
{
    public class VisitorManager : InitializableService, IVisitorManager
    {
        IFactoryManager _factoryManager;
        IInstanceManager _instanceManager;

        int _visitorCount;
        int _visitorsToLeave;
        /// <summary>
        /// Guards the one-time initial spawn triggered from OnPopularityChanged.
        /// </summary>
        bool _initialVisitorsSpawned;

        /// <summary>
        /// Ticket-office visitors waiting to enter, taken one per game tick.
        /// </summary>
        Queue<EntranceVisitorData> _pendingEntranceVisitors;

        IPopularityManager _popularityManager;
        IStatistics _statistics;
        IUnlockManager _unlockManager;

        public int CurrentVisitors { get; private set; }

        /// <summary>
        /// Template names for visitor entities; CreateVisitorEntity picks one at random.
        /// </summary>
        public static string[] VISITOR_TYPES = new string[] { "visitor_woman", "visitor_man", "visitor_boy", "visitor_girl" };

        public VisitorManager(IMessageBus messageBus, IInstanceManager instanceManager, IPopularityManager popularityManager, IStatistics statistics, IUnlockManager unlockManager)
            : base(messageBus)
        {
            _instanceManager = instanceManager;
            _popularityManager = popularityManager;
            _statistics = statistics;
            _unlockManager = unlockManager;
        }

        protected override void DeInitializeSelf()
        {
        }

        protected override void InitializeSelf()
        {
            AddSubscribtionForCleanup(_bus.Subscribe<GameTickMessage>(OnGameTick));
            AddSubscribtionForCleanup(_bus.Subscribe<PopularityChangedMessage>(OnPopularityChanged));
            AddSubscribtionForCleanup(_bus.Subscribe<UnlockedObjectMessage>(OnUnlockFeature));

            // The factory manager is fetched from the service locator at initialization instead of
            // being passed to the constructor.
            _factoryManager = ServiceLocator.Instance.GetService<IFactoryManager>();
            IsInitializedSelf = true;

            _visitorCount = 0;
            _initialVisitorsSpawned = false;
            _pendingEntranceVisitors = new Queue<EntranceVisitorData>();
        }

        private void OnUnlockFeature(UnlockedObjectMessage obj)
        {
            if (obj.UnlockedObjectId == UnlockableFeature.Visitors)
            {
                SpawnInitialVisitors();
            }
        }

        public int CalcMaxVisitors()
        {
            // Uses the popularity level of the main instance, not the currently loaded one, as the
            // maximum.
            VOPopularityLevel level = _popularityManager.CalcLevel(_popularityManager.GetPopularityForInstance(_instanceManager.Main, true));
            return level.CurrentLevel;
        }

        private void OnPopularityChanged(PopularityChangedMessage obj)
        {
            if (obj.IsOwnPark)
            {
                CurrentVisitors = obj.PopularityInfo.CurrentLevel;
                // The first change after unlocking spawns the initial visitors and publishes the
                // initial-spawn message instead of the changed message.
                if (!_initialVisitorsSpawned && _unlockManager.IsFeatureUnlocked(UnlockableFeature.Visitors))
                {
                    SpawnInitialVisitors();
                }
                else
                {
                    _bus.Publish(new CurrentVisitorsChangedMessage(this));
                }
            }
            else
            {
                // For another park the level is not stored; that many visitors are spawned at
                // once.
                for (int i = 0; i < obj.PopularityInfo.CurrentLevel; ++i)
                {
                    SpawnVisitor();
                }
            }
        }

        private void SpawnInitialVisitors()
        {
            for (int i = 0; i < CurrentVisitors; ++i)
            {
                SpawnVisitor();
            }

            _initialVisitorsSpawned = true;
            _bus.Publish(new InitialVisitorsSpawnedMessage(this));
        }

        void OnGameTick(GameTickMessage obj)
        {
            if (_unlockManager.IsFeatureUnlocked(UnlockableFeature.Visitors))
            {
                if (_pendingEntranceVisitors.Count > 0)
                {
                    SpawnNextEntranceVisitor();
                }

                if (_visitorCount > CurrentVisitors)
                {
                    // The bound is recomputed on every pass and each successful SendVisitorHome
                    // lowers _visitorCount, so a tick sends home only part of the surplus: with 10
                    // counted against a target of 4, passes run while i is below 6, 5, 4, then
                    // stop at 3, sending home 3, and later ticks continue.
                    for (int i = 0; i < _visitorCount - CurrentVisitors; ++i)
                    {
                        SendVisitorHome();
                    }
                }
            }
        }

        public void DebugSpawnVisitor(int count = 1)
        {
            for (int i = 0; i < count; ++i)
            {
                SpawnVisitor();
            }
        }
        void SpawnVisitor()
        {
            GameEntity visitor = CreateVisitorEntity();
            IEnumerable<NavRect> rects = _instanceManager.Current.PathManager.GetNavRectsInPark(true);
            // With no rect the created entity is left unplaced and is neither added nor counted.
            int rectsCount = rects.Count();
            if (rectsCount == 0)
            {
                return;
            }
            NavRect rect = rects.ElementAt(UnityEngine.Random.Range(0, rectsCount));
            // Unity's integer Random.Range excludes its upper bound, so the position lies from X+1
            // to X2-2 and from Y+1 to Y2-2.
            visitor.Spatial.MoveTo(UnityEngine.Random.Range(rect.Area.X + 1, rect.Area.X2 - 1), UnityEngine.Random.Range(rect.Area.Y + 1, rect.Area.Y2 - 1));

            _instanceManager.Current.EntityManager.AddEntity(visitor);
            _visitorCount++;
        }

        private GameEntity CreateVisitorEntity()
        {
            string templateName = VISITOR_TYPES[UnityEngine.Random.Range(0, VISITOR_TYPES.Length)];
            VisitorFactory factory = _factoryManager.GetFactory<VisitorFactory>();
            VisitorData initialData = new VisitorData();
            GameEntity visitor = factory.CreateEntity(templateName, initialData);
            return visitor;
        }

        private void SpawnNextEntranceVisitor()
        {
            // One pending visitor is handled per tick; if its ticket office is gone or lacks an
            // action-spot provider, it goes back to the end of the queue to be tried again.
            EntranceVisitorData data = _pendingEntranceVisitors.Dequeue();
            if (data.TicketOffice != null && data.TicketOffice.HasModule<WorldActionSpotProviderModule>())
            {
                GameEntity visitor = CreateVisitorEntity();
                // The visitor starts at position (1, 2), and the enter-park job is given the
                // ticket office and the price paid.
                visitor.Spatial.MoveTo(1, 2);

                _instanceManager.Current.EntityManager.AddEntity(visitor);
                _visitorCount++;

                visitor.GetModule<AgentModule>().AddBehaviourJob(new EnterParkJob(data.TicketOffice, _bus, data.TicketPrice, visitor));
            }
            else
            {
                _pendingEntranceVisitors.Enqueue(data);
            }
        }

        public void SpawnEntranceVisitor(float payedTicketPrice, GameEntity ticketOffice)
        {
            _pendingEntranceVisitors.Enqueue(new EntranceVisitorData() { TicketPrice = payedTicketPrice, TicketOffice = ticketOffice });
        }

        void SendVisitorHome()
        {
            IEnumerable<GameEntity> visitors = _instanceManager.Current.EntityManager.GetEntities();
            // Only visitors with a desire module, which the factory adds only in the own park,
            // qualify; friend visitors, those with Y below 20 and those already leaving are
            // skipped. If none is found, the count is not lowered.
            GameEntity removeVisitor = visitors.FirstOrDefault(e => e.HasModule<VisitorDesireModule>() && !e.HasModule<FriendVisitorDataProvider>() && e.Spatial.Y >= 20 && !e.GetModule<AgentModule>().ContainsJob(typeof(LeaveParkJob)));
            if (removeVisitor != null)
            {
                removeVisitor.GetModule<AgentModule>().AddBehaviourJob(new LeaveParkJob());
                _visitorCount--;
            }
        }

    }

    struct EntranceVisitorData
    {
        public float TicketPrice { get; set; }
        public GameEntity TicketOffice { get; set; }
    }
}
