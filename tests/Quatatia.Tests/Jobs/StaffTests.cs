using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Decoration;
using GalsaNia.Quatatia.Modules.Decoration.Plants;
using GalsaNia.Quatatia.Modules.EnclosureObjects;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Notifications;
using GalsaNia.Quatatia.Modules.Employees.Scripts;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Enclosures.Scripts;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Waste.Entities;
using GalsaNia.Quatatia.Modules.Windows.Scripts;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Buildings.Stores;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User.Level;
using Newtonsoft.Json.Linq;
using Quatatia.Tests.Start;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

namespace Quatatia.Tests.Jobs
{
    /// <summary>
    /// Jobs 7 and 8 from the start: the staff's work in the park (the gardener waters the flower bed, the garbageman
    /// empties the bin and collects the waste on the path), the visitors' purchases at the store and their waste, and
    /// the player's upkeep; the staff building's employees (hired, a locked slot bought, a contract extended, an
    /// employee fired), tapped in the employees' window's slots and the popups' team and contract buttons. The tests
    /// run in their order here: the staff's work first, while the waste the visitors left in the player's absence
    /// still lies on the path.
    /// </summary>
    [Collection("Engine loop")]
    [TestCaseOrderer("Quatatia.Tests.Jobs.DeclarationOrder", "Quatatia.Tests")]
    public class StaffTests : IClassFixture<GameStart>
    {
        /// <summary>
        /// The [TestCaseOrderer] keeps these tests in declaration order: the first needs the waste
        /// left on the path at the start, and the later ones depend on the slots and balances left
        /// by earlier ones.
        /// </summary>
        private readonly GameStart _game;
        /// <summary>
        /// Every ShowPopupMessage sent on the bus, in order; the refused hire checks the last one.
        /// </summary>
        private readonly List<ShowPopupMessage> _popups = new List<ShowPopupMessage>();

        public StaffTests(GameStart game)
        {
            _game = game;
            _game.Service<IMessageBus>().Subscribe<ShowPopupMessage>(m => _popups.Add(m));
            // the popups the start brings (login reward, calendar ...) are closed unanswered
            PopupManager popups = UnityEngine.Object.FindObjectOfType<PopupManager>();
            _game.RunUntil(() =>
            {
                if (popups.GetActiveNotification() != null)
                {
                    popups.GetActiveNotification().Close();
                }
                return popups.GetActiveNotification() == null && !popups.HasNext();
            });
        }

        private JObject ServerTeam(string id)
        {
            // Returns null once the team is gone, which the fire test waits for.
            return _game.Server.State.Park["employee_teams"].OfType<JObject>().FirstOrDefault(t => (string)t["_id"] == id);
        }

        private JToken ServerSlot(string id)
        {
            // Buildings without employee_slots add no slots. First throws when no building has the
            // slot.
            return _game.Server.State.Park["buildings"].SelectMany(b => b["employee_slots"] ?? new JArray()).First(s => (string)s["_id"] == id);
        }

        /// <summary>Taps the first button of the popup shown (a confirmation's "Yes").</summary>
        private void TapPopupButton()
        {
            StandardNotification popup = _game.PopupShown<StandardNotification>();
            popup.ButtonGroup.GetComponentInChildren<Button>().OnPointerClick(new PointerEventData(EventSystem.current));
            _game.RunUntil(() => UnityEngine.Object.FindObjectOfType<PopupManager>().GetActiveNotification() != (INotification)popup, 5);
        }

        /// <summary>The employees' window, opened by the staff building's context menu button if it is not open.</summary>
        private EmployeesWindow EmployeesWindow()
        {
            Navigator navigator = UnityEngine.Object.FindObjectOfType<Navigator>();
            // Opened through the context menu only if it is not already the current window.
            if (navigator.CurrentNavigate == null || navigator.CurrentNavigate.ScreenType != typeof(EmployeesWindow))
            {
                _game.TapContextMenu(_game.Service<IEmployeeManager>().EmployeeBuildingInstance, "mitarbeiter_einstellen");
                // The window must also be active in the hierarchy before its views can be found.
                _game.RunUntil(() => navigator.CurrentNavigate != null && navigator.CurrentNavigate.ScreenType == typeof(EmployeesWindow)
                    && navigator.CurrentNavigate.WindowInstance.gameObject.activeInHierarchy);
            }
            return (EmployeesWindow)navigator.CurrentNavigate.WindowInstance;
        }

        private void CloseEmployeesWindow()
        {
            Navigator navigator = UnityEngine.Object.FindObjectOfType<Navigator>();
            // EmployeesWindow() returns the window already open.
            GameStart.Tap(EmployeesWindow(), EmployeesWindow().OnCloseClicked);
            _game.RunUntil(() => navigator.CurrentNavigate == null || navigator.CurrentNavigate.ScreenType != typeof(EmployeesWindow));
        }

        /// <summary>The view of a slot in the employees' window.</summary>
        private EmployeeSlotViewModel SlotView(VOEmployeeSlot slot)
        {
            // Matched by reference to the slot's data object.
            return EmployeesWindow().EmployeeSlotConfig.GetComponentsInChildren<EmployeeSlotViewModel>().Single(v => v.Data == slot);
        }

        /// <summary>The view of a team in the popup to choose one.</summary>
        private EmployeeTeamTemplateViewModel TeamView(string team)
        {
            return _game.PopupShown<ChooseEmployeeNotification>().EmployeeTemplateList.GetComponentsInChildren<EmployeeTeamTemplateViewModel>().Single(v => v.Template.Id == team);
        }

        /// <summary>The button of a contract of some days in the popup to choose one.</summary>
        private HireEmployeeButtonViewModel ContractButton(int days)
        {
            // Single throws if two contracts of that length are offered.
            return _game.PopupShown<ChooseContractNotification>().ContractButtonList.GetComponentsInChildren<HireEmployeeButtonViewModel>().Single(b => b.Contract.HireDays == days);
        }

        /// <summary>A paid contract's view (which may have shown a free contract before: the popup's views are reused)
        /// shows no "Free": its discount's label is not shown, or shows another text.</summary>
        private static void AssertNotFree(HireEmployeeButtonViewModel view)
        {
            // Fails only when the label is both visible and reads "Free"; a hidden label or any
            // other text passes.
            Assert.False(view.DiscountText.gameObject.activeInHierarchy && view.DiscountText.text == GameStart.Shown("lbl_for_free"));
        }

        /// <summary>A team hired into a free slot for 7 days: the slot's view, the team's, the contract's button (paid:
        /// no "Free" shown), confirmed.</summary>
        private void Hire(VOEmployeeSlot slot, string team)
        {
            // Each view is looked up again before its tap, because the views change as popups
            // open.
            GameStart.Tap(SlotView(slot), SlotView(slot).OnClick);
            GameStart.Tap(TeamView(team), TeamView(team).OnClick);
            AssertNotFree(ContractButton(7));
            // A paid contract is tapped through its StandardButton; a free one goes through
            // FreeEmployeeButton.
            GameStart.Tap(ContractButton(7).StandardButton, ContractButton(7).OnClick);
            TapPopupButton();
        }

        /// <summary>The hired zookeeper's placement, which the hire starts, cancelled by its button: the player
        /// assigns him from an enclosure's context menu.</summary>
        private void CancelPlacement()
        {
            // The hire starts a move mode for the new employee; cancelling must bring back the
            // default input mode.
            _game.RunUntil(() => _game.Service<IInputManager>().GetCurrentInputMode() is MoveEntityInputMode, 5);
            var buttons = UnityEngine.Object.FindObjectOfType<PlacementButtonProvider>();
            GameStart.Tap(buttons.CancelButton.Button, buttons.CancelInputMode);
            Assert.True(_game.Service<IInputManager>().IsDefaultInputMode());
        }

        [Fact]
        public void TheStaffKeepsThePlantsPathsAndBinAndThePlayerEmptiesTheStore()
        {
            var park = _game.Park.EntityManager;
            var state = _game.Server.State;
            var manager = _game.Service<IEmployeeManager>();
            // Single throws unless exactly one flower bed exists.
            var plant = park.GetEntitiesOfType(GameEntityTypeZoo.DECORATIONS).Select(e => e.GetModule<DecorationDataProvider>()).Single(d => d.Data.TemplateId == "flower_bed");
            var store = park.GetEntities().Select(e => e.GetModule<StoreModule>()).Single(s => s != null);
            var garbageman = manager.GetEmployees().Single(e => e.TemplateId == "employee_garbageman");
            var gardener = manager.GetEmployees().Single(e => e.TemplateId == "employee_gardener");

            // while the player was away visitors bought drinks (and filled the bin; the flower bed needs water soon):
            // the store's money as much on both sides
            Assert.True(store.StoreData.Money > 0);
            // The store is found on the server by the client's building id.
            Func<JToken> serverStore = () => state.Park["buildings"].Single(b => (string)b["_id"] == store.Owner.GetModule<ParkObjectDataProvider>().Id)["store_info"];
            // The server keeps the money as a double; both sides are compared as whole coins.
            _game.RunUntil(() => (int)(double)serverStore()["Money"] == (int)store.StoreData.Money, 20);

            // the player takes the store's money (its context menu button) and picks up a piece of waste (its pin);
            // the XP and the coins are credited once their effects have flown
            var level = _game.Service<IUserLevelProvider>().Level;
            var balance = _game.Service<IBalanceProvider>();
            long xp = level.Xp;
            long serverXp = (long)state.User["current_xp"];
            uint coins = balance.GetBalance(Currency.Default);
            int serverCoins = state.Balance("default");
            // Taken before collecting, to check the credit after.
            int earned = (int)store.StoreData.Money;
            _game.TapContextMenu(store.Owner, "icon_currency_default");
            Pin pin = null;
            // Only a waste pin whose owner is a piece of waste, so the bin's pin is left out.
            _game.RunUntil(() => (pin = UnityEngine.Object.FindObjectsOfType<Pin>().FirstOrDefault(p => p.Config != null && p.Config.PinBaseType == PinBaseType.WastePin
                && ((PinModule)p.Config.PinProvider).Owner.HasModule<WasteDataProvider>())) != null);
            var waste = ((PinModule)pin.Config.PinProvider).Owner;
            string wasteId = waste.GetModule<WasteDataProvider>().Data.Id;
            GameStart.Tap(pin, pin.OnClick);
            // The client's store money drops at once; the server's follows below.
            Assert.Equal(0, (int)store.StoreData.Money);
            // the kiosk's menu (its buttons showing no count of new items) open again while the flower bed comes due and
            // the gardener waters it: the bed's water pin, shown and hidden under the menu (the pins' layer off), does
            // not show again once the menu has closed (a tap on empty ground) and the view moved, the bed not due
            bool watered = false;
            // Set once the flower bed's water need turns inactive; |= keeps it true after that.
            _game.Service<IMessageBus>().Subscribe<WaterNeedChangedMessage>(m => watered |= m.Decoration == plant && !m.NeedActive);
            // A precondition: the bed comes due within a minute, while the menu is open.
            Assert.True(plant.Data.WaterTime.GetRemainingSeconds() < 60);
            ContextMenuBase menu = _game.ContextMenuAt(store.Owner, _game.TapPark(store.Owner));
            Assert.DoesNotContain(menu.GetComponentsInChildren<ContextMenuButton>(), b => b.NewIndicatorText.gameObject.activeInHierarchy);
            _game.RunUntil(() => (int)(double)serverStore()["Money"] == 0, 20);
            _game.RunUntil(() => watered, 60);
            // This closes the menu; the assert below needs no context menu left.
            _game.ClickPark(29, 27);
            Assert.Null(UnityEngine.Object.FindObjectOfType<ContextMenuBase>());
            UnityEngine.Vector3 bed = plant.Owner.Spatial.Cell.ToWorldPos();
            _game.Show(bed);
            _game.DragPark(bed, bed + new UnityEngine.Vector3(2f, 0f, 0f));
            // No water pin may be left on the bed once it is watered and the view has moved.
            Assert.False(UnityEngine.Object.FindObjectsOfType<WaterPlantPin>().Any(p => p.Config != null && ((PinModule)p.Config.PinProvider).Owner == plant.Owner));
            Assert.True(waste.Disposed || !park.GetEntities().Contains(waste));
            // >= because the staff's own work may credit more XP and coins meanwhile.
            _game.RunUntil(() => level.Xp >= xp + 1 && balance.GetBalance(Currency.Default) >= coins + earned);
            _game.RunUntil(() => (long)state.User["current_xp"] >= serverXp + 1 && state.Balance("default") >= serverCoins + earned
                && !state.Park["waste"].Any(w => (string)w["_id"] == wasteId));

            // the garbageman empties the full bin (xp_per_collected_waste for each of its 3 pieces) and takes the
            // waste off the path (1 each), the gardener waters the flower bed: their work logged alike on both sides
            Func<IEmployee, JToken> serverLog = e => state.Park["employee_teams"].SelectMany(t => t["employees"]).Single(w => (string)w["_id"] == e.Id)["work_log"];
            // Gives [Amount, XPCollected] of the single log entry of that type, or null when there
            // is none; SingleOrDefault throws on two.
            Func<IEmployee, EmployeeWorkType, int[]> work = (e, type) => e.WorkLog.Where(w => w.WorkType == type).Select(w => new[] { w.Amount, w.XPCollected }).SingleOrDefault();
            Func<IEmployee, EmployeeWorkType, int[]> serverWork = (e, type) => serverLog(e).Where(w => (int)w["work_type"] == (int)type).Select(w => new[] { (int)w["amount"], (int)w["xp_collected"] }).SingleOrDefault();
            Func<long> waterTime = () => (long)state.Park["decoration"].Single(d => (string)d["decoration_id"] == "flower_bed")["water_time"];
            // Waits up to 120 until both work logs match the server's and the bed's next watering
            // is over a minute away on both sides.
            _game.RunUntil(() => work(garbageman, EmployeeWorkType.Wastebin) != null && work(garbageman, EmployeeWorkType.Waste) != null
                && new[] { EmployeeWorkType.Wastebin, EmployeeWorkType.Waste }.All(t => serverWork(garbageman, t) != null && serverWork(garbageman, t).SequenceEqual(work(garbageman, t)))
                && serverWork(gardener, EmployeeWorkType.Water) != null && serverWork(gardener, EmployeeWorkType.Water).SequenceEqual(work(gardener, EmployeeWorkType.Water))
                && plant.Data.WaterTime.GetRemainingSeconds() > 60 && waterTime() > state.Clock() + 60, 120);
            // One emptying of the bin, 3 XP for its 3 pieces.
            Assert.Equal(new[] { 1, 3 }, work(garbageman, EmployeeWorkType.Wastebin));
            // The two sides' water times may differ by up to 2 seconds.
            Assert.InRange(waterTime() - plant.Data.WaterTime.ToLong(), -2, 2);
            // The waste off the path gives 1 XP a piece, so its amount equals its XP.
            Assert.Equal(work(garbageman, EmployeeWorkType.Waste)[0], work(garbageman, EmployeeWorkType.Waste)[1]);

            // the gardener's XP of the watering (its pin: an employee's shows at 10 XP of one work) goes to the player
            // once the effect has flown, as much on both sides
            var gardenerPins = manager.GetEmployeeEntity(gardener.Id).GetModule<PinModule>();
            xp = level.Xp;
            serverXp = (long)state.User["current_xp"];
            _game.RunUntil(() => (pin = UnityEngine.Object.FindObjectsOfType<Pin>().FirstOrDefault(p => p.Config != null && p.Config.PinProvider == gardenerPins)) != null);
            GameStart.Tap(pin, pin.OnClick);
            // Tapping the pin takes all the gardener's collected XP.
            Assert.Equal(0, gardener.WorkLog.Sum(w => w.XPCollected));
            // The 10 XP of the pin reach both sides.
            _game.RunUntil(() => level.Xp >= xp + 10 && (long)state.User["current_xp"] >= serverXp + 10);

            // both sides agree: coins, XP, the staff
            Assert.Equal(balance.GetBalance(Currency.Default), (uint)state.Balance("default"));
            Assert.Equal(level.Xp, (long)state.User["current_xp"]);
            Assert.Equal(manager.EmployeeTeams.Select(t => (string)t.Id).OrderBy(i => i), state.Park["employee_teams"].Select(t => (string)t["_id"]).OrderBy(i => i));
        }

        [Fact]
        public void TwoEmployeesAreHiredASlotBoughtAContractExtendedAndAnEmployeeFired()
        {
            var manager = _game.Service<IEmployeeManager>();
            var balance = _game.Service<IBalanceProvider>();
            var level = _game.Service<IUserLevelProvider>().Level;
            var state = _game.Server.State;
            var building = manager.EmployeeBuildingInstance.GetModule<BuildingDataProvider>();
            // A precondition: the staff building is the one the slots below belong to.
            Assert.Equal("employee_building", building.Data.building_id);
            uint money = balance.GetBalance(Currency.Default);
            int serverMoney = state.Balance("default");
            int premium = state.Balance("premium");
            // Single throws unless exactly one free unlocked slot and one locked slot exist.
            var free = building.Data.EmployeeSlots.Single(s => s.Unlocked && s.EmployeeTeamId == null);
            var locked = building.Data.EmployeeSlots.Single(s => !s.Unlocked);

            // the free slot (the employees' window, opened by the staff building's button): a zookeeper for 7 days,
            // confirmed; the window closes for the zookeeper to be placed
            Hire(free, "team_zookeeper");
            var zookeeperTeam = manager.EmployeeTeams.Single(t => t.EmployeesTeamId == "team_zookeeper");
            // the camera focuses on the zookeeper (his cell brought to the view's centre; he may have stepped on since),
            // then the "employee_hired" scrolling text shows
            var hired = manager.GetEmployeeEntity(zookeeperTeam.Employees.Single().Id);
            _game.RunUntil(() => UnityEngine.Object.FindObjectsOfType<ScrollingTextBehavior>().Any(t => t.GetComponent<Text>().text == GameStart.Shown("employee_hired")), 5);
            // Half a cell is added to get the cell's centre; it must lie within 40 pixels of the
            // screen's centre.
            UnityEngine.Vector2 seen = WorldGUIUtils.WorldToScreenPoint(hired.Spatial.Cell.ToWorldPos() + new UnityEngine.Vector3(0.5f, 0f, 0.5f));
            Assert.InRange(seen.x, UnityEngine.Screen.width / 2f - 40, UnityEngine.Screen.width / 2f + 40);
            Assert.InRange(seen.y, UnityEngine.Screen.height / 2f - 40, UnityEngine.Screen.height / 2f + 40);
            // 7 days of a zookeeper cost 420 coins, 60 a day.
            Assert.Equal(money - 420, balance.GetBalance(Currency.Default));
            Assert.Contains(manager.GetEmployees(), e => e.TemplateId == "employee_zookeeper");
            _game.RunUntil(() => ServerTeam(zookeeperTeam.Id) != null);
            Assert.Equal((string)zookeeperTeam.Id, (string)ServerSlot(free.Id)["employee_team_id"]);
            Assert.Equal(serverMoney - 420, state.Balance("default"));
            // The placement is cancelled; the zookeeper is assigned from the lions' menu instead.
            CancelPlacement();

            // the zookeeper is assigned to the lions' enclosure (its context menu button) and sees to their needs
            var lions = _game.Park.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.ENCLOSURES).Single(e => e.GetModule<EnclosureDataProvider>().Data.TemplateId == "enclosure_savanna");
            var zookeeper = zookeeperTeam.Employees.Single();
            Func<JToken> serverZookeeper = () => ServerTeam(zookeeperTeam.Id)["employees"][0];
            Func<JObject> serverLions = () => state.Park["enclosures"].OfType<JObject>().Single(e => (string)e["_id"] == lions.GetModule<EnclosureDataProvider>().Data.Id);
            _game.TapContextMenu(lions, "tierpflegerin_zuweisen");
            Assert.Equal(lions.GetModule<EnclosureDataProvider>().Data.Id, zookeeper.EnclosureId);
            var animals = _game.Park.EntityManager.GetEntities().Where(e => e.HasModule<AnimalDataProvider>() && (string)e.GetModule<AnimalDataProvider>().Data.animal_id == "lion").ToArray();
            // Waits until no lion has an active need, the server has the assignment, and the
            // enclosure's food, care and play times are over 600 s away on the server.
            _game.RunUntil(() => animals.All(a => !a.GetModule<AnimalDataProvider>().Data.ActiveNeeds.Values.Any(n => n))
                && (string)serverZookeeper()["enclosure_id"] == (string)zookeeper.EnclosureId
                && new[] { "food_time", "care_time", "play_time" }.All(t => (long)serverLions()[t] > state.Clock() + 600));
            Assert.True(zookeeper.WorkLog.Sum(w => w.XPCollected) > 0);

            // the locked slot bought for premium (its view, confirmed), then a gardener hired into it for 7 days
            GameStart.Tap(SlotView(locked), SlotView(locked).OnClick);
            TapPopupButton();
            // The slot is unlocked on the client as soon as the purchase is confirmed.
            Assert.True(locked.Unlocked);
            // its view shows the level it was locked to no more
            Assert.False(SlotView(locked).LockedLevelLabel.gameObject.activeInHierarchy, SlotView(locked).LockedLevelLabel.text);
            Hire(locked, "team_gardener");
            var gardenerTeam = manager.EmployeeTeams.Single(t => t.EmployeesTeamId == "team_gardener" && t.Id == locked.EmployeeTeamId);
            // 7 days of a gardener cost 105 coins, 15 a day.
            Assert.Equal(money - 420 - 105, balance.GetBalance(Currency.Default));

            // a week more for the zookeeper (his slot's view: the contract's button), confirmed
            long contract = zookeeperTeam.ContractTime.ToLong();
            GameStart.Tap(SlotView(free), SlotView(free).OnClick);
            AssertNotFree(ContractButton(7));
            GameStart.Tap(ContractButton(7).StandardButton, ContractButton(7).OnClick);
            TapPopupButton();
            // A week is 7 × 86400 = 604800 seconds added to the contract.
            Assert.Equal(contract + 7 * 86400, zookeeperTeam.ContractTime.ToLong());
            // The extension costs another 420: 420 + 420 = 840.
            Assert.Equal(money - 840 - 105, balance.GetBalance(Currency.Default));
            _game.RunUntil(() => (bool)ServerSlot(locked.Id)["unlocked"] && ServerTeam(gardenerTeam.Id) != null
                && (long)ServerTeam(zookeeperTeam.Id)["contract_time"] > state.Clock() + 13 * 86400);
            Assert.Equal((string)gardenerTeam.Id, (string)ServerSlot(locked.Id)["employee_team_id"]);
            // The locked slot cost 12 premium.
            Assert.Equal(premium - 12, state.Balance("premium"));
            Assert.Equal(serverMoney - 840 - 105, state.Balance("default"));
            // the contracts run from when the player hired and extended, on both sides
            Assert.InRange((long)ServerTeam(zookeeperTeam.Id)["contract_time"] - zookeeperTeam.ContractTime.ToLong(), -2, 2);
            Assert.InRange((long)ServerTeam(gardenerTeam.Id)["contract_time"] - gardenerTeam.ContractTime.ToLong(), -2, 2);

            // the zookeeper is fired (his slot's fire button, confirmed): he leaves the lions and the park
            EmployeeSlotViewModel fired = SlotView(free);
            GameStart.Tap(fired.FireEmployeeButton.transform, fired.OnFireClick);
            TapPopupButton();
            Assert.Null(zookeeper.EnclosureId);
            Assert.DoesNotContain(manager.GetEmployees(), e => e.TemplateId == "employee_zookeeper");
            Assert.Null(free.EmployeeTeamId);
            _game.RunUntil(() => ServerTeam(zookeeperTeam.Id) == null);
            // The server keeps the key with a JSON null; a missing key would make this throw.
            Assert.Equal(JTokenType.Null, ServerSlot(free.Id)["employee_team_id"].Type);
            CloseEmployeesWindow();

            // both sides agree: coins, premium, XP, the staff
            _game.RunUntil(() => balance.GetBalance(Currency.Default) == (uint)state.Balance("default") && level.Xp == (long)state.User["current_xp"]);
            Assert.Equal(balance.GetBalance(Currency.Premium), (uint)state.Balance("premium"));
            Assert.Equal(manager.EmployeeTeams.Select(t => (string)t.Id).OrderBy(i => i), state.Park["employee_teams"].Select(t => (string)t["_id"]).OrderBy(i => i));
        }

        [Fact]
        public void HiringForMoreThanTheBalanceIsRefused()
        {
            var manager = _game.Service<IEmployeeManager>();
            var balance = _game.Service<IBalanceProvider>();
            uint money = balance.GetBalance(Currency.Default);
            var teams = manager.EmployeeTeams.Count;
            // The teams are kept as JSON text to compare everything, not just the count.
            var serverTeams = _game.Server.State.Park["employee_teams"].ToString();
            var slot = manager.EmployeeBuildingInstance.GetModule<BuildingDataProvider>().Data.EmployeeSlots.First(s => s.Unlocked && s.EmployeeTeamId == null);

            // the 90 days' contract of a zookeeper costs 5400: refused before it is confirmed
            GameStart.Tap(SlotView(slot), SlotView(slot).OnClick);
            GameStart.Tap(TeamView("team_zookeeper"), TeamView("team_zookeeper").OnClick);
            // 90 days at 60 a day make 5400 coins, more than the balance.
            GameStart.Tap(ContractButton(90).StandardButton, ContractButton(90).OnClick);
            // The refusal is a ShowErrorMessage on the bus, shown before any confirmation.
            Assert.IsType<ShowErrorMessage>(_popups.Last());
            Assert.Equal(money, balance.GetBalance(Currency.Default));
            Assert.Equal(teams, manager.EmployeeTeams.Count);
            // Gives any call time to reach the server; the teams there must be unchanged.
            _game.RunFor(2);
            Assert.Equal(serverTeams, _game.Server.State.Park["employee_teams"].ToString());
            CloseEmployeesWindow();
        }

        [Fact]
        public void AContractFromTheWarehouseHiresAZookeeperFreeWhoFillsTheLionsTrough()
        {
            var manager = _game.Service<IEmployeeManager>();
            var balance = _game.Service<IBalanceProvider>();
            var warehouse = _game.Service<IProductManager>().GetWarehouse();
            var state = _game.Server.State;
            var slot = manager.EmployeeBuildingInstance.GetModule<BuildingDataProvider>().Data.EmployeeSlots.First(s => s.Unlocked && s.EmployeeTeamId == null);
            uint money = balance.GetBalance(Currency.Default);

            // the free slot, the zookeepers' team: the warehouse's contract (3 days) among the contracts, free, confirmed
            GameStart.Tap(SlotView(slot), SlotView(slot).OnClick);
            GameStart.Tap(TeamView("team_zookeeper"), TeamView("team_zookeeper").OnClick);
            // The warehouse's contract is tapped through FreeEmployeeButton and costs no coins.
            GameStart.Tap(ContractButton(3).FreeEmployeeButton, ContractButton(3).OnClick);
            TapPopupButton();
            var team = manager.EmployeeTeams.Single(t => t.Id == slot.EmployeeTeamId);
            Assert.Equal(money, balance.GetBalance(Currency.Default));
            // The hire uses up the warehouse's only contract.
            Assert.Equal(0, warehouse.GetProductCount("employee_contract_zookeeper"));
            _game.RunUntil(() => ServerTeam(team.Id) != null, 20);
            Assert.Equal((string)team.Id, (string)ServerSlot(slot.Id)["employee_team_id"]);
            Assert.Equal(team.Employees.Select(e => (string)e.Id), ServerTeam(team.Id)["employees"].Select(e => (string)e["_id"]));
            Assert.InRange((long)ServerTeam(team.Id)["contract_time"] - team.ContractTime.ToLong(), -2, 2);
            // 3 days are 259200 seconds, less at most a minute that has passed since the hire.
            Assert.InRange(team.ContractTime.GetRemainingSeconds(), 3 * 86400 - 60, 3 * 86400);
            // The server keeps the contract's entry with a count of 0; Single throws if it is
            // removed.
            Assert.Equal(0, (int)state.User["Warehouse"].Single(p => (string)p["product_id"] == "employee_contract_zookeeper")["count"]);
            Assert.Equal(money, (uint)state.Balance("default"));
            CancelPlacement();

            // assigned to the lions, he fills the empty feeding trough the player places from their window's objects
            var lions = _game.Park.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.ENCLOSURES).Single(e => e.GetModule<EnclosureDataProvider>().Data.TemplateId == "enclosure_savanna");
            _game.TapContextMenu(lions, "tierpflegerin_zuweisen");
            var window = _game.Window<EnclosureWindow>(() => _game.TapContextMenu(lions, icon => icon == "icon_info"));
            var feeding = window.PageObjects.EnclosureObjectList.GetComponentsInChildren<EnclosureObjectCollectionViewModel>()
                .Single(v => v.Data != null && v.Data.Product.Id.Value == "product_feeding_savanna");
            GameStart.Tap(feeding.NotCollectedButton, feeding.OnClick);
            // Gives the placement time to begin.
            _game.RunFor(0.3);
            // it comes up in the enclosure's middle, where the zookeeper may stand (he is among its contents, which
            // refuse it their cells): the player moves it to an inner cell that no one stands on
            var taken = lions.GetModule<EnclosureContainerModule>().GetContainedObjects().SelectMany(e => e.Spatial.OccupiedCells).ToList();
            // A cell inside the border that no contained object occupies.
            Cell free = lions.GetModule<BorderModule>().InnerCells.First(c => !taken.Contains(c));
            _game.ClickPark(free.X, free.Y);
            var buttons = UnityEngine.Object.FindObjectOfType<PlacementButtonProvider>();
            // the confirm button takes taps once the placement's price has been highlighted (HighlightPrice)
            _game.RunUntil(() => buttons.ConfirmButton.Button.interactable, 5);
            GameStart.Tap(buttons.ConfirmButton.Button, buttons.ConfirmInputMode);
            _game.RunFor(0.3);
            // Single throws unless exactly one object with charges stands in the enclosure.
            var trough = lions.GetModule<EnclosureContainerModule>().GetContainedObjectsByModule<EnclosureObjectChargeModule>().Single().GetModule<EnclosureObjectChargeModule>();
            Func<JToken> serverTrough = () => state.Park["enclosure_objects"].FirstOrDefault(o => (string)o["_id"] == trough.Id);
            // Waits until the zookeeper has filled the trough and the server has the same charges.
            _game.RunUntil(() => trough.Charges > 0 && serverTrough() != null && (int?)serverTrough()["Charges"] == trough.Charges, 30);
            Assert.Equal(trough.XpFactor, (int)serverTrough()["xp_factor"]);
            // The trough's price is waited for until it reaches both balances alike.
            _game.RunUntil(() => balance.GetBalance(Currency.Default) == (uint)state.Balance("default"), 20);
        }
    }

    /// <summary>Runs a class's tests in the order they are declared.</summary>
    public class DeclarationOrder : Xunit.Sdk.ITestCaseOrderer
    {
        public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase
        {
            // Method metadata tokens of one class rise in the order the methods are declared.
            return testCases.OrderBy(t => ((IReflectionMethodInfo)t.TestMethod.Method).MethodInfo.MetadataToken);
        }
    }
}
