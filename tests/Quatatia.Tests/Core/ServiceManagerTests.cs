/*
 * Tests the service locator. It covers singletons, per-request services, aliases and named
 * instances, resolved through GetService, or a type built by constructor injection. Consumer
 * offers three constructors so the injection test shows which one is picked: the one whose
 * parameters are all registered, not the one that also needs an unregistered Stream. The last test
 * counts Activated events to show that each object the locator builds or is handed is reported
 * once, however many registrations or loads touch it.
 */
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using Xunit;

namespace Quatatia.Tests.Core
{
    public class ServiceManagerTests
    {
        public interface IRepository
        {
        }

        public interface IReader
        {
        }

        public class Repository : IRepository, IReader
        {
        }

        public class Consumer
        {
            public Consumer()
            {
            }

            /// <summary>
            /// This is the constructor the injection test expects. It is the only one that stores
            /// both dependencies.
            /// </summary>
            public Consumer(IMessageBus bus, IRepository repository)
            {
                Bus = bus;
                Repository = repository;
            }

            /// <summary>
            /// No Stream is ever registered, so this constructor cannot be satisfied. If it were
            /// chosen, Bus and Repository would stay null and the injection asserts would fail.
            /// </summary>
            public Consumer(IMessageBus bus, IRepository repository, System.IO.Stream unregistered)
            {
            }

            public IMessageBus Bus { get; }

            public IRepository Repository { get; }
        }

        public class Marker : UnityEngine.MonoBehaviour
        {
        }

        [Fact]
        public void AComponentServiceIsAddedToANewGameObject()
        {
            ServiceManager locator = new ServiceManager();
            locator.RegisterSingleton<Marker, Marker>();

            Marker marker = locator.GetService<Marker>();

            // The locator creates a new GameObject and adds the component to it, so the returned
            // Marker is the one GetComponent finds there.
            Assert.Same(marker, marker.gameObject.GetComponent<Marker>());
        }

        [Fact]
        public void BuildsByConstructorInjectionWithTheConstructorItCanSatisfy()
        {
            ServiceManager locator = new ServiceManager();
            locator.RegisterSingleton<IMessageBus, MessageBus>();
            locator.RegisterSingleton<IRepository, Repository>();

            // Consumer itself is not registered here. BuildInstance still resolves its constructor
            // parameters from the registered singletons.
            Consumer consumer = locator.BuildInstance<Consumer>();

            Assert.Same(locator.GetService<IMessageBus>(), consumer.Bus);
            Assert.Same(locator.GetService<IRepository>(), consumer.Repository);
        }

        [Fact]
        public void SingletonsAreBuiltOncePerRequestServicesEveryTime()
        {
            ServiceManager locator = new ServiceManager();
            locator.RegisterSingleton<IMessageBus, MessageBus>();
            locator.RegisterSingleton<IRepository, Repository>();
            locator.RegisterAlias<IReader, IRepository>();
            locator.RegisterPerRequest<Consumer, Consumer>();

            Assert.Same(locator.GetService<IRepository>(), locator.GetService<IRepository>());
            // The alias resolves IReader to the very singleton registered for IRepository, not to
            // a second Repository.
            Assert.Same(locator.GetService<IRepository>(), locator.GetService<IReader>());
            Consumer first = locator.GetService<Consumer>();
            Consumer second = locator.GetService<Consumer>();
            Assert.NotSame(first, second);
            // The per-request Consumer is new on each GetService call, yet both consumers receive
            // the one Repository singleton.
            Assert.Same(first.Repository, second.Repository);
        }

        [Fact]
        public void ActivatedIsRaisedOnceForEachObjectBuiltOrHanded()
        {
            ServiceManager locator = new ServiceManager();
            List<object> activated = new List<object>();
            locator.Activated += activated.Add;
            Repository handed = new Repository();
            // The handed Repository becomes the IRepository singleton instead of a constructed
            // one.
            locator.RegisterSingleton<IRepository, Repository>(null, handed);
            // The same object is registered again under IReader with the name "reader". The
            // expected list shows that it still raises Activated only once.
            locator.RegisterInstance<IReader>("reader", handed);
            locator.RegisterSingleton<IMessageBus, MessageBus>();

            locator.LoadServices();
            // A second LoadServices call raises no further Activated events for objects already
            // reported.
            locator.LoadServices();
            locator.GetService<IRepository>();
            locator.GetService<IReader>("reader");
            Repository late = new Repository();
            locator.RegisterInstance<IReader>("late", late);

            // The expected events are: handed once, then the MessageBus, then late. The bus comes
            // before late even though GetService<IMessageBus> runs after late is registered, so
            // LoadServices had already built it.
            Assert.Equal(new object[] { handed, locator.GetService<IMessageBus>(), late }, activated);
        }
    }
}
