using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Decoration;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Commands;
using GalsaNia.Quatatia.Modules.Employees.Messages;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Waste.Entities;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Buildings.Stores;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.User.Level;
using Newtonsoft.Json.Linq;
using Quatatia.Tests.Start;
using Xunit;
using Xunit.Abstractions;

namespace Quatatia.Tests.Jobs
{
    /// <summary>
    /// Jobs 7 and 8 from the start: the staff building's employees (hire, a locked slot, a contract extended, an
    /// employee fired) and their work in the park (the gardener waters the flower bed, the garbageman collects the
    /// waste on the path), the visitors' purchases at the store, their waste in the bin, and the player's upkeep.
    /// A popup's button is tapped by its handler (the popups' windows are art). The tests run in their order here:
    /// the staff's work first, while the waste the visitors left in the player's absence still lies on the path.
    /// </summary>
    [Collection("Engine loop")]
    [TestCaseOrderer("Quatatia.Tests.Jobs.DeclarationOrder", "Quatatia.Tests")]
    public class StaffTests : IClassFixture<GameStart>
    {
        private readonly GameStart _game;
        private readonly List<ShowPopupMessage> _popups = new List<ShowPopupMessage>();

        public StaffTests(GameStart game)
        {
            _game = game;
            _game.Service<IMessageBus>().Subscribe<ShowPopupMessage>(m => _popups.Add(m));
        }

        private JObject ServerTeam(string id)
        {
            return _game.Server.State.Park["employee_teams"].OfType<JObject>().FirstOrDefault(t => (string)t["_id"] == id);
        }

        private JToken ServerSlot(string id)
        {
            return _game.Server.State.Park["buildings"].SelectMany(b => b["employee_slots"] ?? new JArray()).First(s => (string)s["_id"] == id);
        }

        private void TapPopupButton()
        {
            _popups.Last().Buttons.First()._onClick(null);
        }

        private static void TapContextMenuButton(GameEntity entity, string icon)
        {
            entity.GetModules<IContextMenuButtonProvider>().SelectMany(p => p.GetButtonConfig()).First(b => b.Icon == icon).ClickDelegate(null);
        }

        [Fact]
        public void TheStaffKeepsThePlantsPathsAndBinAndThePlayerEmptiesTheStore()
        {
            var park = _game.Park.EntityManager;
            var state = _game.Server.State;
            var manager = _game.Service<IEmployeeManager>();
            var plant = park.GetEntitiesOfType(GameEntityTypeZoo.DECORATIONS).Select(e => e.GetModule<DecorationDataProvider>()).Single(d => d.Data.TemplateId == "flower_bed");
            var store = park.GetEntities().Select(e => e.GetModule<StoreModule>()).Single(s => s != null);
            var garbageman = manager.GetEmployees().Single(e => e.TemplateId == "employee_garbageman");
            var gardener = manager.GetEmployees().Single(e => e.TemplateId == "employee_gardener");

            // while the player was away visitors bought drinks (and filled the bin; the flower bed needs water soon)
            Assert.True(store.StoreData.Money > 0);

            // the player takes the store's money (its context menu button) and picks up a piece of waste (its pin);
            // the XP and the coins are credited once their effects have flown
            var level = _game.Service<IUserLevelProvider>().Level;
            var balance = _game.Service<IBalanceProvider>();
            long xp = level.Xp;
            long serverXp = (long)state.User["current_xp"];
            uint coins = balance.GetBalance(Currency.Default);
            int serverCoins = state.Balance("default");
            int earned = (int)store.StoreData.Money;
            TapContextMenuButton(store.Owner, "icon_currency_default");
            Pin pin = null;
            _game.RunUntil(() => (pin = UnityEngine.Object.FindObjectsOfType<Pin>().FirstOrDefault(p => p.Config != null && p.Config.PinBaseType == PinBaseType.WastePin
                && ((PinModule)p.Config.PinProvider).Owner.HasModule<WasteDataProvider>())) != null);
            var waste = ((PinModule)pin.Config.PinProvider).Owner;
            string wasteId = waste.GetModule<WasteDataProvider>().Data.Id;
            pin.OnClick();
            Assert.Equal(0, (int)store.StoreData.Money);
            Assert.True(waste.Disposed || !park.GetEntities().Contains(waste));
            _game.RunUntil(() => level.Xp >= xp + 1 && balance.GetBalance(Currency.Default) >= coins + earned);
            _game.RunUntil(() => (long)state.User["current_xp"] >= serverXp + 1 && state.Balance("default") >= serverCoins + earned
                && !state.Park["waste"].Any(w => (string)w["_id"] == wasteId));

            // the garbageman empties the full bin (xp_per_collected_waste for each of its 3 pieces) and takes the
            // waste off the path (1 each), the gardener waters the flower bed: their work logged alike on both sides
            Func<IEmployee, JToken> serverLog = e => state.Park["employee_teams"].SelectMany(t => t["employees"]).Single(w => (string)w["_id"] == e.Id)["work_log"];
            Func<IEmployee, EmployeeWorkType, int[]> work = (e, type) => e.WorkLog.Where(w => w.WorkType == type).Select(w => new[] { w.Amount, w.XPCollected }).SingleOrDefault();
            Func<IEmployee, EmployeeWorkType, int[]> serverWork = (e, type) => serverLog(e).Where(w => (int)w["work_type"] == (int)type).Select(w => new[] { (int)w["amount"], (int)w["xp_collected"] }).SingleOrDefault();
            Func<long> waterTime = () => (long)state.Park["decoration"].Single(d => (string)d["decoration_id"] == "flower_bed")["water_time"];
            _game.RunUntil(() => work(garbageman, EmployeeWorkType.Wastebin) != null && work(garbageman, EmployeeWorkType.Waste) != null
                && !park.GetEntities().Any(e => e.HasModule<WasteDataProvider>())
                && new[] { EmployeeWorkType.Wastebin, EmployeeWorkType.Waste }.All(t => serverWork(garbageman, t) != null && serverWork(garbageman, t).SequenceEqual(work(garbageman, t)))
                && serverWork(gardener, EmployeeWorkType.Water) != null && serverWork(gardener, EmployeeWorkType.Water).SequenceEqual(work(gardener, EmployeeWorkType.Water))
                && plant.Data.WaterTime.GetRemainingSeconds() > 60 && waterTime() > state.Clock() + 60, 120);
            Assert.Equal(new[] { 1, 3 }, work(garbageman, EmployeeWorkType.Wastebin));
            Assert.Equal(work(garbageman, EmployeeWorkType.Waste)[0], work(garbageman, EmployeeWorkType.Waste)[1]);

            // the gardener's XP of the watering (its pin: an employee's shows at 10 XP of one work) goes to the player
            // once the effect has flown, as much on both sides
            var gardenerPins = manager.GetEmployeeEntity(gardener.Id).GetModule<PinModule>();
            xp = level.Xp;
            serverXp = (long)state.User["current_xp"];
            _game.RunUntil(() => (pin = UnityEngine.Object.FindObjectsOfType<Pin>().FirstOrDefault(p => p.Config != null && p.Config.PinProvider == gardenerPins)) != null);
            pin.OnClick();
            Assert.Equal(0, gardener.WorkLog.Sum(w => w.XPCollected));
            _game.RunUntil(() => level.Xp >= xp + 10 && (long)state.User["current_xp"] >= serverXp + 10);

            // both sides agree: coins, XP, the staff
            Assert.Equal(balance.GetBalance(Currency.Default), (uint)state.Balance("default"));
            Assert.Equal(level.Xp, (long)state.User["current_xp"]);
            Assert.Equal(manager.EmployeeTeams.Select(t => (string)t.Id).OrderBy(i => i), state.Park["employee_teams"].Select(t => (string)t["_id"]).OrderBy(i => i));
        }

        [Fact]
        public void AZookeeperIsHiredASlotBoughtAContractExtendedAndTheZookeeperFired()
        {
            var manager = _game.Service<IEmployeeManager>();
            var balance = _game.Service<IBalanceProvider>();
            var building = manager.EmployeeBuildingInstance.GetModule<BuildingDataProvider>();
            Assert.Equal("employee_building", building.Data.building_id);
            uint money = balance.GetBalance(Currency.Default);
            int serverMoney = _game.Server.State.Balance("default");

            // the staff building's button opens the employees' window (its slot list is the prefab's art; closed again)
            TapContextMenuButton(manager.EmployeeBuildingInstance, "mitarbeiter_einstellen");
            Navigator navigator = UnityEngine.Object.FindObjectOfType<Navigator>();
            _game.RunUntil(() => navigator.CurrentNavigate != null && navigator.CurrentNavigate.ScreenType == typeof(EmployeesWindow));
            ((EmployeesWindow)navigator.CurrentNavigate.WindowInstance).OnCloseClicked();
            _game.RunUntil(() => navigator.CurrentNavigate == null || navigator.CurrentNavigate.ScreenType != typeof(EmployeesWindow));

            // the free slot's contract of 7 days (ChooseContractNotification's button), confirmed
            var slot = manager.GetFreeEmployeeSlot();
            var team = manager.TeamTemplates.GetTemplate("team_zookeeper");
            _game.Service<IMessageBus>().Publish(new HireEmployeeMessage(this, slot, team, new VOPrice(team.Price.Amount * 7, team.Price.Currency), 7));
            TapPopupButton();
            var hired = manager.EmployeeTeams.Single(t => t.EmployeesTeamId == "team_zookeeper");
            Assert.Equal(money - 420, balance.GetBalance(Currency.Default));
            Assert.Contains(manager.GetEmployees(), e => e.TemplateId == "employee_zookeeper");
            _game.RunUntil(() => ServerTeam(hired.Id) != null);
            Assert.Equal((string)hired.Id, (string)ServerSlot(slot.Id)["employee_team_id"]);
            Assert.Equal(serverMoney - 420, _game.Server.State.Balance("default"));

            // the zookeeper is assigned to the lions' enclosure (its context menu button) and sees to their needs
            var lions = _game.Park.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.ENCLOSURES).Single(e => e.GetModule<EnclosureDataProvider>().Data.TemplateId == "enclosure_savanna");
            var zookeeper = hired.Employees.Single();
            Func<JToken> serverZookeeper = () => ServerTeam(hired.Id)["employees"][0];
            Func<JObject> serverLions = () => _game.Server.State.Park["enclosures"].OfType<JObject>().Single(e => (string)e["_id"] == lions.GetModule<EnclosureDataProvider>().Data.Id);
            TapContextMenuButton(lions, "tierpflegerin_zuweisen");
            Assert.Equal(lions.GetModule<EnclosureDataProvider>().Data.Id, zookeeper.EnclosureId);
            var animals = _game.Park.EntityManager.GetEntities().Where(e => e.HasModule<AnimalDataProvider>() && (string)e.GetModule<AnimalDataProvider>().Data.animal_id == "lion").ToArray();
            _game.RunUntil(() => animals.All(a => !a.GetModule<AnimalDataProvider>().Data.ActiveNeeds.Values.Any(n => n))
                && (string)serverZookeeper()["enclosure_id"] == (string)zookeeper.EnclosureId
                && new[] { "food_time", "care_time", "play_time" }.All(t => (long)serverLions()[t] > _game.Server.State.Clock() + 600));
            Assert.True(zookeeper.WorkLog.Sum(w => w.XPCollected) > 0);

            // the locked slot (EmployeeSlotViewModel.OnClick), confirmed
            var locked = building.Data.EmployeeSlots.Single(s => !s.Unlocked);
            int premium = _game.Server.State.Balance("premium");
            var buy = new BuyEmployeeSlotRequest(building.Data, locked, new VOPrice(12, Currency.Premium));
            buy.ShowConfirmationPopup("buy_employee_slot_title", "buy_employee_slot_text", ok => _game.Service<IPaymentManager>().ExecuteRequest(buy), "icon_currency_premium", null, "alert_button_yes");
            TapPopupButton();
            Assert.True(locked.Unlocked);

            // a week more for the zookeeper, then it is fired (the slot's buttons)
            long contract = hired.ContractTime.ToLong();
            _game.Service<IMessageBus>().Publish(new ExtendEmployeeContractMessage(this, hired, new VOPrice(team.Price.Amount * 7, team.Price.Currency), 7));
            TapPopupButton();
            Assert.Equal(contract + 7 * 86400, hired.ContractTime.ToLong());
            _game.RunUntil(() => (bool)ServerSlot(locked.Id)["unlocked"] && (long)ServerTeam(hired.Id)["contract_time"] > _game.Server.State.Clock() + 13 * 86400);
            Assert.Equal(premium - 12, _game.Server.State.Balance("premium"));
            Assert.Equal(serverMoney - 840, _game.Server.State.Balance("default"));

            // the zookeeper leaves the lions (their context menu button) and is fired (the slot's button)
            TapContextMenuButton(lions, "icon_dismiss_zookeeper");
            Assert.Null(zookeeper.EnclosureId);
            var fire = new FireEmployeeCommand(hired);
            fire.ShowConfirmationPopup("fire_employee_title", "fire_employee_text", _ => fire.Execute());
            TapPopupButton();
            Assert.DoesNotContain(manager.GetEmployees(), e => e.TemplateId == "employee_zookeeper");
            Assert.Null(slot.EmployeeTeamId);
            _game.RunUntil(() => ServerTeam(hired.Id) == null);
            Assert.Equal(JTokenType.Null, ServerSlot(slot.Id)["employee_team_id"].Type);
        }

        [Fact]
        public void HiringForMoreThanTheBalanceIsRefused()
        {
            var manager = _game.Service<IEmployeeManager>();
            var balance = _game.Service<IBalanceProvider>();
            uint money = balance.GetBalance(Currency.Default);
            var teams = manager.EmployeeTeams.Count;
            var serverTeams = _game.Server.State.Park["employee_teams"].ToString();
            var slot = manager.EmployeeBuildingInstance.GetModule<BuildingDataProvider>().Data.EmployeeSlots.First(s => s.Unlocked);

            // the 90 days' contract of a zookeeper costs 5400: refused before it is confirmed
            var team = manager.TeamTemplates.GetTemplate("team_zookeeper");
            _game.Service<IMessageBus>().Publish(new HireEmployeeMessage(this, slot, team, new VOPrice(team.Price.Amount * 90, team.Price.Currency), 90));

            Assert.IsType<ShowErrorMessage>(_popups.Last());
            Assert.Equal(money, balance.GetBalance(Currency.Default));
            Assert.Equal(teams, manager.EmployeeTeams.Count);
            _game.RunFor(2);
            Assert.Equal(serverTeams, _game.Server.State.Park["employee_teams"].ToString());
        }
    }

    /// <summary>Runs a class's tests in the order they are declared.</summary>
    public class DeclarationOrder : Xunit.Sdk.ITestCaseOrderer
    {
        public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase
        {
            return testCases.OrderBy(t => ((IReflectionMethodInfo)t.TestMethod.Method).MethodInfo.MetadataToken);
        }
    }
}
