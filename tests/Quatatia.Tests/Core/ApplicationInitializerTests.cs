/*
 * Drives the service initializer through a shared message bus and updater. A test service logs
 * each init and deinit, may stay not ready until data arrives, and counts pings through a
 * subscription registered for cleanup. The tests follow the start order under priorities,
 * dependencies and readiness, the once-per-round all-initialized message, reverse-order teardown,
 * and services handed over by a locator.
 */
using System.Collections.Generic;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using Xunit;

namespace Quatatia.Tests.Core
{
    public class ApplicationInitializerTests
    {
        private class PingMessage : MessageBase
        {
            public PingMessage(object sender) : base(sender)
            {
            }
        }

        /// <summary>
        /// A configurable service: priority feeds PriorityNum, dependencies come from the params
        /// array (empty when none are given), and waitsForData decides whether it reports ready at
        /// once.
        /// </summary>
        private class Service : InitializableService
        {
            private readonly List<string> _log;
            private readonly int _priority;
            private readonly IInitializable[] _dependencies;

            public Service(IMessageBus bus, List<string> log, string name, int priority, bool waitsForData, params IInitializable[] dependencies) : base(bus)
            {
                _log = log;
                Name = name;
                _priority = priority;
                WaitsForData = waitsForData;
                _dependencies = dependencies;
            }

            public string Name { get; }

            public bool WaitsForData { get; }

            public int Pings { get; private set; }

            public override int PriorityNum
            {
                get { return _priority; }
            }

            protected override IEnumerable<IInitializable> Dependencies
            {
                get { return _dependencies; }
            }

            /// <summary>
            /// Stands in for data arriving later: it marks a waiting service ready, so the
            /// initializer can move past it on a later update.
            /// </summary>
            public void DataArrived()
            {
                IsInitializedSelf = true;
            }

            protected override void InitializeSelf()
            {
                _log.Add("init " + Name);
                // This is registered for cleanup, so deinitialization unsubscribes it and Pings
                // stops counting; the second test relies on this.
                AddSubscribtionForCleanup(_bus.Subscribe<PingMessage>(m => Pings++));
                // A waiting service leaves itself not ready here, which holds back the services
                // ordered after it.
                IsInitializedSelf = !WaitsForData;
            }

            protected override void DeInitializeSelf()
            {
                _log.Add("deinit " + Name);
            }
        }

        [Fact]
        public void InitializesByPriorityAfterDependenciesAndPublishesAllInitializedOnce()
        {
            MessageBus bus = new MessageBus();
            ApplicationUpdater updater = new ApplicationUpdater();
            ApplicationInitializer initializer = new ApplicationInitializer(bus, updater);
            List<string> log = new List<string>();
            int allInitialized = 0;
            bus.Subscribe<AllInitializedMessage>(m => allInitialized++);
            Service user = new Service(bus, log, "user", 1, true);
            Service payment = new Service(bus, log, "payment", 0, false, user);
            Service templates = new Service(bus, log, "templates", -1, true);
            Service shop = new Service(bus, log, "shop", 0, false);
            initializer.RegisterInitializable(user, 0);
            initializer.RegisterInitializable(payment, 1);
            initializer.RegisterInitializable(templates, 0);
            initializer.RegisterInitializable(shop, 0);

            // Templates has the lowest priority, -1, and waits for data, so after one tick it is
            // the only service started.
            initializer.InitializeAll();
            updater.Update(0.1f);
            Assert.Equal(new[] { "init templates" }, log);

            // Once templates is ready, shop (0) and user (1) start in ascending priority; payment,
            // which depends on user, stays back while user waits.
            templates.DataArrived();
            updater.Update(0.1f);
            Assert.Equal(new[] { "init templates", "init shop", "init user" }, log);
            // Nothing is published while any service is still not ready.
            Assert.Equal(0, allInitialized);

            user.DataArrived();
            updater.Update(0.1f);
            updater.Update(0.1f);
            // A second InitializeAll after everything is up neither restarts a service nor
            // publishes again, so the count stays at one.
            initializer.InitializeAll();
            Assert.Equal(new[] { "init templates", "init shop", "init user", "init payment" }, log);
            Assert.Equal(1, allInitialized);
        }

        [Fact]
        public void DeInitializeApplicationDropsCleanupSubscriptionsAndAllowsAFreshInitialization()
        {
            MessageBus bus = new MessageBus();
            ApplicationInitializer initializer = new ApplicationInitializer(bus, new ApplicationUpdater());
            List<string> log = new List<string>();
            int allInitialized = 0;
            bus.Subscribe<AllInitializedMessage>(m => allInitialized++);
            Service first = new Service(bus, log, "first", 0, false);
            Service second = new Service(bus, log, "second", 1, false);
            initializer.RegisterInitializable(first, 0);
            initializer.RegisterInitializable(second, 0);
            initializer.InitializeAll();

            // Deinitialization runs in reverse start order and drops cleanup subscriptions, so the
            // ping published next reaches no service.
            bus.Publish(new DeInitializeApplicationMessage(this));
            bus.Publish(new PingMessage(this));

            Assert.False(first.IsInitialized);
            Assert.Equal(0, first.Pings);
            Assert.Equal(new[] { "init first", "init second", "deinit second", "deinit first" }, log);

            // A fresh round restarts both services without any updater tick, since neither waits
            // for data. It resubscribes first and publishes the all-initialized message a second
            // time.
            initializer.InitializeAll();
            bus.Publish(new PingMessage(this));
            Assert.True(second.IsInitialized);
            Assert.Equal(1, first.Pings);
            Assert.Equal(2, allInitialized);
        }

        public class Park : InitializableService
        {
            public Park(IMessageBus bus) : base(bus)
            {
            }

            protected override void InitializeSelf()
            {
                IsInitializedSelf = true;
            }

            protected override void DeInitializeSelf()
            {
            }
        }

        [Fact]
        public void ServicesTheLocatorActivatesAreBroughtUpByTheInitializer()
        {
            ServiceManager locator = new ServiceManager();
            // Every IInitializable that the locator activates is handed to the initializer, so
            // Park only needs registering as a singleton to be started.
            locator.Activated += o =>
            {
                if (o is IInitializable)
                {
                    locator.GetService<IInitializer>().RegisterInitializable((IInitializable)o, 0);
                }
            };
            locator.RegisterSingleton<IInitializer, ApplicationInitializer>();
            locator.RegisterSingleton<IUpdater, ApplicationUpdater>();
            locator.RegisterSingleton<IMessageBus, MessageBus>();
            locator.RegisterSingleton<Park, Park>();
            locator.LoadServices();
            int allInitialized = 0;
            locator.GetService<IMessageBus>().Subscribe<AllInitializedMessage>(m => allInitialized++);

            // Park becomes ready inside InitializeSelf, so one call finishes the round and
            // publishes once.
            locator.GetService<IInitializer>().InitializeAll();

            Assert.True(locator.GetService<Park>().IsInitialized);
            Assert.Equal(1, allInitialized);
        }
    }
}
