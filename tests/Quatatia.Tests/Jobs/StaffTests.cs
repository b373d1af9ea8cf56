using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Modules.Decoration;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Commands;
using GalsaNia.Quatatia.Modules.Employees.Messages;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Waste.Entities;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Buildings.Stores;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json.Linq;
using Quatatia.Tests.Start;
using Xunit;

namespace Quatatia.Tests.Jobs
{
    /// <summary>
    /// Jobs 7 and 8 from the start: the staff building's employees (hire, a locked slot, a contract extended, an
    /// employee fired) and their work in the park (the gardener waters the flower bed, the garbageman collects the
    /// waste on the path), the visitors' purchases at the store, their waste in the bin, and the player's upkeep.
    /// A popup's button is tapped by its handler (the popups' windows are art).
    /// </summary>
    [Collection("Engine loop")]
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
        public void AZookeeperIsHiredASlotBoughtAContractExtendedAndTheZookeeperFired()
        {
            var manager = _game.Service<IEmployeeManager>();
            var balance = _game.Service<IBalanceProvider>();
            var building = manager.EmployeeBuildingInstance.GetModule<BuildingDataProvider>();
            Assert.Equal("employee_building", building.Data.building_id);
            uint money = balance.GetBalance(Currency.Default);
            int serverMoney = _game.Server.State.Balance("default");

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

        [Fact]
        public void TheStaffKeepsThePlantsAndPathsAndThePlayerEmptiesTheBinAndTheStore()
        {
            var park = _game.Park.EntityManager;
            var state = _game.Server.State;
            var plant = park.GetEntitiesOfType(GameEntityTypeZoo.DECORATIONS).Select(e => e.GetModule<DecorationDataProvider>()).Single(d => d.Data.TemplateId == "flower_bed");
            var store = park.GetEntities().Select(e => e.GetModule<StoreModule>()).Single(s => s != null);
            var bin = park.GetEntities().Select(e => e.GetModule<WasteBinModule>()).Single(b => b != null);
            Func<JObject, bool> pathWasteLies = w => (string)w["_id"] == "5f1a00000000000000000901";

            // while the player was away visitors bought drinks and filled the bin; the flower bed needs water soon
            Assert.True(store.StoreData.Money > 0);
            Assert.Equal(bin.WasteCap, bin.CurrentWaste);
            Assert.True(plant.Data.WaterTime.GetRemainingSeconds() < 60);

            // the player takes the store's money (its context menu button)
            int money = state.Balance("default");
            int earned = (int)store.StoreData.Money;
            TapContextMenuButton(store.Owner, "icon_currency_default");
            Assert.Equal(0, (int)store.StoreData.Money);
            _game.RunUntil(() => state.Balance("default") >= money + earned);

            // the gardener waters the flower bed once it is due, the garbageman takes the waste off the path
            Func<long> waterTime = () => (long)state.Park["decoration"].Single(d => (string)d["decoration_id"] == "flower_bed")["water_time"];
            _game.RunUntil(() => plant.Data.WaterTime.GetRemainingSeconds() > 60 && waterTime() > state.Clock() + 60 && !state.Park["waste"].OfType<JObject>().Any(pathWasteLies), 60);
            Assert.DoesNotContain(park.GetEntitiesOfType(GameEntityTypeZoo.WASTE), w => (string)w.GetModule<WasteDataProvider>().Data.Id == "5f1a00000000000000000901");
        }
    }
}
