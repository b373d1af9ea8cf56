/*
 * Each test runs on a locator built fresh from the project's service config, because xUnit makes
 * one instance per test; Dispose undoes this by resetting the engine loop, clearing the locator
 * and giving back the command services. A fake web queue, a coroutine host and a navigator on an
 * inactive object are registered before ConfigureServiceLocator, so the configured services can be
 * built with them. The tests fetch services from the locator and drive them through its bus and
 * TimedUpdate.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Util;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Games.Zoo2;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Systemlog;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Waste;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.WebServices.Batches;
using Quatatia.Tests.WebServices;
using UnityEngine;
using Xunit;

namespace Quatatia.Tests.Park
{
    /// <summary>
    /// The park's simulation and its people as ServiceConfig wires their services: the simulator keeps the own
    /// park's simulation time and ticks its listeners, employee teams take the employees building's slots, and
    /// visitors in the park each carry one piece of the park's pending waste.
    /// </summary>
    [Collection("Engine loop")]
    public class SimulationTests : IDisposable
    {
        /// <summary>
        /// The class is empty because MonoBehaviour already supplies what ICoroutineStarter asks
        /// for, so the added component can serve as the starter.
        /// </summary>
        private class CoroutineHost : MonoBehaviour, ICoroutineStarter
        {
        }

        private readonly ServiceManager _locator = new ServiceManager();
        private readonly IMessageBus _bus;

        public SimulationTests()
        {
            PlayerLoop.Reset();
            // This runs before configuring, so the commands' static services are clear when this
            // locator's services are built.
            CommandServices.Keep();
            var config = new ServiceConfig();
            config.LoadConfig(UnityEngine.Resources.Load<TextAsset>("config").text);
            ServiceLocator.Instance = _locator;
            // the scene's navigator (asleep), which the employee manager's dependencies are built with
            var scene = new GameObject("Navigator");
            // The object is made inactive before the Navigator is added, so Unity holds back the
            // component's Awake while the object stays inactive.
            scene.SetActive(false);
            _locator.RegisterInstance<IWebMessageQueue>("WebMessageQueue", new FakeMessageQueue());
            _locator.RegisterInstance<ICoroutineStarter>(null, new GameObject("host").AddComponent<CoroutineHost>());
            _locator.RegisterSingleton<INavigator, Navigator>(null, scene.AddComponent<Navigator>());
            config.ConfigureServiceLocator(_locator);
            _bus = _locator.GetService<IMessageBus>();
        }

        public void Dispose()
        {
            PlayerLoop.Reset();
            ServiceLocator.Instance = null;
            CommandServices.GiveBack();
        }

        [Fact]
        public void TheOwnParksSimulationTimeIsKeptAndEachTickAdvancesItAndTheListeners()
        {
            var simulator = _locator.GetService<ParkSimulator>();
            simulator.Initialize();
            var waste = _locator.GetService<IWasteManager>();
            ((WasteManager)waste).Initialize();
            var ticks = new List<SimTickMessage>();
            _bus.Subscribe<SimTickMessage>(ticks.Add);
            var visitor = Visitor(waste, 30);
            _locator.GetService<IInstanceManager>().Main.EntityManager.AddEntity(visitor);
            var lastUpdate = DateTime.UtcNow.AddSeconds(-30);

            _bus.Publish(new ParkMessage(this, new VOPark { last_sim_update = lastUpdate, last_sim_tick = 5, PendingWaste = 100 }));
            var state = simulator.GetCurrentParkState();
            Assert.Equal(lastUpdate, state.LastSimUpdate);
            Assert.Equal(5, state.LastSimTick);

            // Neither 65 seconds of updates nor everything being initialized brings a tick. The
            // first tick comes only once the complete park is handled, and it carries the same
            // state object, now moved from 30 seconds ago to now and from tick 5 to tick 0.
            simulator.TimedUpdate(65f);
            _bus.Publish(new AllInitializedMessage(this));
            Assert.Empty(ticks);

            _bus.Publish(new CompleteParkHandledMessage(this));
            Assert.Same(state, Assert.Single(ticks).ParkState);
            Assert.InRange(state.LastSimUpdate, DateTime.UtcNow.AddSeconds(-5), DateTime.UtcNow);
            Assert.Equal(0, state.LastSimTick);
            Assert.False(state.WasOffline);
            // Right after that tick the waste fields read -1 and 0, not the 100 pending from the
            // park message.
            Assert.Equal(-1f, state.ParkStateData.NewPendingWaste);
            Assert.Equal(0f, state.ParkStateData.WasteToSpawn);

            // The visitor in the park picks up its piece of waste between 2 and 3 seconds after
            // the first tick.
            simulator.TimedUpdate(2f);
            Assert.False(visitor.GetModule<VisitorWasteModule>().HasWaste());
            simulator.TimedUpdate(1f);
            Assert.True(visitor.GetModule<VisitorWasteModule>().HasWaste());

            // 64 seconds after the first tick (2 + 1 + 61) there is still only one tick; the 65th
            // second brings the second tick.
            simulator.TimedUpdate(61f);
            Assert.Single(ticks);
            simulator.TimedUpdate(1f);
            Assert.Equal(2, ticks.Count);
        }

        private static VOEmployeeSlot Slot(string id, bool unlocked, MongoId team = null)
        {
            return new VOEmployeeSlot { Id = new MongoId(id), Unlocked = unlocked, EmployeeTeamId = team };
        }

        [Fact]
        public void AnEmployeeTeamHoldsItsSlotUntilItIsRemovedAndTheFirstOpenSlotIsTheFreeOne()
        {
            var employees = _locator.GetService<IEmployeeManager>();
            var park = _locator.GetService<IInstanceManager>().Main.EntityManager;
            var team = new VOEmployeeTeam { Id = new MongoId("team1"), Employees = new List<VOEmployee>() };
            var building = new GameEntity();
            // Slot a is unlocked and holds the team, b is locked, and c is unlocked and empty, so
            // c is the free one; once the team is removed, a comes first and is free again.
            var slots = new List<VOEmployeeSlot> { Slot("a", true, team.Id), Slot("b", false), Slot("c", true) };
            building.AddModule(new BuildingDataProvider(building, new VOBuildingTemplate(), new VOBuilding { EmployeeSlots = slots },
                null, _bus, null, null, null));
            park.AddEntity(building);
            employees.SpawnEmployeeTeam(team);

            Assert.Same(building, employees.EmployeeBuildingInstance);
            Assert.Same(slots[0], employees.GetSlotForEmployee(team));
            Assert.Same(team, employees.GetEmployeeTeamForSlot(slots[0]));
            Assert.Same(slots[2], employees.GetFreeEmployeeSlot());

            // Removal clears the slot's team id in place and drops the team.
            employees.RemoveEmployee(team);

            Assert.Null(slots[0].EmployeeTeamId);
            Assert.Empty(employees.EmployeeTeams);
            Assert.Same(slots[0], employees.GetFreeEmployeeSlot());
        }

        /// <summary>
        /// Builds a visitor at x 10 and the given y, with a waste module on the waste manager; the
        /// tests expect y 5 to lie outside the park and 30 to 32 inside it.
        /// </summary>
        private GameEntity Visitor(IWasteManager waste, int y)
        {
            var visitor = new GameEntity();
            visitor.Spatial = new SpatialModule(visitor);
            visitor.Spatial.Init(10, y, new CellSet(0, 0, 1, 1), 0);
            visitor.AddModule(new VisitorWasteModule(waste, null));
            return visitor;
        }

        [Fact]
        public void EachVisitorInTheParkTakesOnePieceOfThePendingWasteUntilNoWholePieceIsLeft()
        {
            var waste = _locator.GetService<IWasteManager>();
            ((WasteManager)waste).Initialize();
            _bus.Publish(new ParkMessage(this, new VOPark { PendingWaste = 250 }));
            var outside = Visitor(waste, 5).GetModule<VisitorWasteModule>();
            var first = Visitor(waste, 30).GetModule<VisitorWasteModule>();
            var second = Visitor(waste, 31).GetModule<VisitorWasteModule>();
            var third = Visitor(waste, 32).GetModule<VisitorWasteModule>();

            // Each visitor is updated once, in order: the one outside gets nothing, first and
            // second take a piece each, and third finds 250 - 200 = 50 left; the test's numbers
            // make a piece 100.
            foreach (var visitor in new[] { outside, first, second, third })
            {
                visitor.UpdateSimulation();
            }
            Assert.False(outside.HasWaste());
            Assert.True(first.HasWaste());
            Assert.True(second.HasWaste());
            Assert.False(third.HasWaste());

            // The drop takes 100 from the pending 250, leaving 150, but second still holds 100 of
            // that, so third again finds only 50.
            first.WasteDropped();
            third.UpdateSimulation();
            Assert.Equal(150, waste.PendingWaste);
            Assert.False(third.HasWaste());

            // Disposing second's module gives its piece back, so third now finds a whole 100.
            second.Dispose();
            third.UpdateSimulation();
            Assert.True(third.HasWaste());
        }
    }
}
