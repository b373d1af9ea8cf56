using System;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Construction.Input;
using GalsaNia.Quatatia.Modules.Decoration;
using GalsaNia.Quatatia.Modules.Extension;
using GalsaNia.Quatatia.Modules.Extension.Scripts;
using GalsaNia.Quatatia.Modules.Friends;
using GalsaNia.Quatatia.Modules.Interaction;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.TicketOffice;
using GalsaNia.Quatatia.Modules.Upgrades;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.User.Level;
using Newtonsoft.Json.Linq;
using Quatatia.Tests.Start;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Quatatia.Tests.Jobs
{
    /// <summary>
    /// Building in the park (job 3) and the player's progress (job 15), from the start: an object bought in the
    /// shop is dragged onto a park cell and placed, then moved, rotated and stored from its context menu; the
    /// ticket office is upgraded; XP past the next level raises the level; a park area is bought. The server
    /// stand-in takes the park's changes with the next batch (every 15 s).
    /// </summary>
    [Collection("Engine loop")]
    public class BuildingTests : IClassFixture<GameStart>
    {
        private readonly GameStart _game;

        public BuildingTests(GameStart game)
        {
            _game = game;
        }

        private JObject User
        {
            get { return _game.Server.State.User; }
        }

        private uint Coins
        {
            get { return _game.Service<IBalanceProvider>().GetBalance(Currency.Default); }
        }

        private GameEntity[] Decorations(string id)
        {
            return _game.Park.EntityManager.GetEntities().Where(e => e.HasModule<DecorationDataProvider>() && e.GetModule<DecorationDataProvider>().Template.Id == id).ToArray();
        }

        private JToken[] ServerDecorations(string id)
        {
            return _game.Server.State.Park["decoration"].Where(d => (string)d["decoration_id"] == id).ToArray();
        }

        /// <summary>
        /// The shop item's drag reaching a park cell (what DragProductInputMode.OnDrag starts), then the placement's
        /// confirm button.
        /// </summary>
        private void DragFromShop(string productId, int x, int y)
        {
            IShopManager shop = _game.Service<IShopManager>();
            EntityConstructionControl control = shop.GetConstructionControle(shop.GetItem(productId), null, true);
            _game.Service<IInputManager>().StartInputMode(control.CreateConstructionInputMode(_game.Service<IMessageBus>(), Cell.GetCell(x, y), false, true));
            _game.RunFor(0.3);
            UnityEngine.Object.FindObjectOfType<PlacementButtonProvider>().ConfirmInputMode();
            _game.RunFor(0.3);
            // placing goes on with another one where the product may be bought again: the player stops there
            if (!_game.Service<IInputManager>().IsDefaultInputMode())
            {
                UnityEngine.Object.FindObjectOfType<PlacementButtonProvider>().CancelInputMode();
            }
        }

        /// <summary>A tap on the entity, then on its context menu's button with the icon given: the button the menu
        /// makes of the entity's button configs (ContextMenuBase.Init; the host's blank menu lists none, so the
        /// config's click handler is called as the button calls it).</summary>
        private void TapContextMenu(GameEntity entity, string icon)
        {
            entity.GetModule<EntityInteractionModule>().Interact(InteractionType.Click);
            _game.RunFor(0.3);
            entity.GetModules<IContextMenuButtonProvider>().SelectMany(p => p.GetButtonConfig()).First(b => b.Icon == icon).ClickDelegate(null);
            _game.RunFor(0.3);
        }

        /// <summary>A tap on the entity's pin of the type given, once it shows.</summary>
        private void TapPin(GameEntity entity, string pinType)
        {
            Func<Pin> pin = () => UnityEngine.Object.FindObjectsOfType<Pin>().FirstOrDefault(p => p.Config != null && p.Config.PinType == pinType && p.Config.PinProvider == entity.GetModule<PinModule>());
            _game.RunUntil(() => pin() != null, 15);
            pin().OnPointerClick(new PointerEventData(EventSystem.current));
            _game.RunFor(0.3);
        }

        /// <summary>A tap on the first button (yes, ok) of the popup of the type given, once the popups shown before
        /// it are closed.</summary>
        private T TapPopup<T>() where T : UnityEngine.Component, INotification
        {
            PopupManager popups = UnityEngine.Object.FindObjectOfType<PopupManager>();
            _game.RunUntil(() => popups.GetActiveNotification() is T || ClosePopup(popups), 10);
            T popup = (T)popups.GetActiveNotification();
            // its buttons are in its ButtonGroup (AbstractNotification)
            popup.GetComponentsInChildren<LayoutGroup>().First(g => g.name == "ButtonGroup").GetComponentInChildren<Button>()
                .OnPointerClick(new PointerEventData(EventSystem.current));
            _game.RunUntil(() => popups.GetActiveNotification() != popup, 5);
            return popup;
        }

        /// <summary>Closes the popup showing (the login reward's, the calendar's ...); false.</summary>
        private static bool ClosePopup(PopupManager popups)
        {
            if (popups.GetActiveNotification() != null)
            {
                popups.CloseCurrentPopup();
            }
            return false;
        }

        [Fact]
        public void AnObjectIsPlacedMovedRotatedAndStoredAndTheTicketOfficeUpgraded()
        {
            uint coins = Coins;
            DragFromShop("lantern", 24, 27);
            GameEntity lantern = Decorations("lantern").Single();
            Assert.Equal(coins - 40, Coins);

            TapContextMenu(lantern, "icon_drehen_verschieben");
            _game.Service<IInputManager>().GetCurrentInputMode().OnClicked(Cell.GetCell(22, 27));
            UnityEngine.Object.FindObjectOfType<PlacementButtonProvider>().Rotate();
            UnityEngine.Object.FindObjectOfType<PlacementButtonProvider>().ConfirmInputMode();

            GameEntity office = _game.Service<ITicketOfficeManager>().TicketOffice;
            UpgradeModule upgrades = office.GetModule<UpgradeModule>();
            TapPin(office, "availableUpgrade");
            TapPopup<StandardNotification>();
            Assert.True(upgrades.IsUpgrading());
            TapPin(office, "accelerateUpgrade");
            TapPopup<StandardNotification>();
            Assert.False(upgrades.IsUpgrading());
            Assert.Equal(1, upgrades.CurrentStage);

            var serverOffice = _game.Server.State.Park["buildings"].First(b => (string)b["building_id"] == "ticket_office");
            _game.RunUntil(() => ServerDecorations("lantern").Any(d => (int)d["cell_x"] == 22) && (int?)serverOffice["upgrade_stage"] == 1, 20);
            Assert.Equal(new[] { 22, 27 }, new[] { lantern.Spatial.Cell.X, lantern.Spatial.Cell.Y });
            Assert.Equal(lantern.Spatial.Rotation, (float)ServerDecorations("lantern").Single()["rotation"]);
            Assert.Equal(2000, office.GetModule<BuildingDataProvider>().Data.TicketOfficeInfo.MaxMoney);
            Assert.Equal(2000, (double)serverOffice["ticket_office_info"]["max_money"]);

            TapContextMenu(lantern, "icon_back_to_inventory");
            Assert.Empty(Decorations("lantern"));
            Assert.Equal(1, _game.Service<IProductManager>().GetWarehouse().GetProductCount("lantern"));
            _game.RunUntil(() => ServerDecorations("lantern").Length == 0, 20);
            Assert.Equal(1, (int)((JArray)User["Warehouse"]).First(p => (string)p["product_id"] == "lantern")["count"]);
        }

        [Fact]
        public void AParkAreaIsBoughtAndXpPastTheNextLevelRaisesTheLevel()
        {
            IExtensionManager extensions = _game.Service<IExtensionManager>();
            Assert.False(extensions.IsPositionUnlocked(70, 10));
            uint coins = Coins;
            UnityEngine.Object.FindObjectsOfType<ExtensionPoint>().First(p => (string)p.Extension.id == "extension_east").OnClicked();
            TapPopup<StandardNotification>();
            Assert.True(extensions.IsPositionUnlocked(70, 10));
            Assert.Equal(coins - 1000, Coins);

            IUserLevelProvider level = _game.Service<IUserLevelProvider>();
            Assert.Equal(3, level.Level.Level);
            DragFromShop("hedge", 24, 30);
            _game.RunUntil(() => level.Level.Level == 4, 10);
            TapPopup<LevelUpNotification>();
            Assert.Equal(3, _game.Service<IFriendsManager>().FriendsInfo.PendingFriendGifts.Last().ProductIds.Length);

            _game.RunUntil(() => (int)User["current_level"] == 4 && User["Balance"] != null
                && _game.Server.State.Park["unlocked_extensions"].Any(e => (string)e == "extension_east"), 20);
            Assert.Equal(coins - 1000 - 50, Coins);
        }

        [Fact]
        public void ATreeOntoAnOccupiedCellIsRefused()
        {
            uint coins = Coins;
            int trees = Decorations("tree_oak").Length;
            int inWarehouse = _game.Service<IProductManager>().GetWarehouse().GetProductCount("tree_oak");

            // the bench stands on (35, 25)
            DragFromShop("tree_oak", 35, 25);

            Assert.Equal(trees, Decorations("tree_oak").Length);
            Assert.Equal(coins, Coins);
            Assert.Equal(inWarehouse, _game.Service<IProductManager>().GetWarehouse().GetProductCount("tree_oak"));
            Assert.True(_game.Service<IInputManager>().IsDefaultInputMode());
            Assert.Empty(ServerDecorations("tree_oak"));
        }
    }
}
