using System;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Construction.Entities;
using GalsaNia.Quatatia.Modules.Decoration;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Enclosures.Extensions;
using GalsaNia.Quatatia.Modules.Extension;
using GalsaNia.Quatatia.Modules.Extension.Scripts;
using GalsaNia.Quatatia.Modules.Friends;
using GalsaNia.Quatatia.Modules.Friends.FriendGifts;
using GalsaNia.Quatatia.Modules.Grounds;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Warehouse.Scripts;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Shop.Notifications;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Modules.Tasks.Scripts;
using GalsaNia.Quatatia.Modules.TicketOffice;
using GalsaNia.Quatatia.Modules.Upgrades;
using GalsaNia.Quatatia.Modules.ZooLevel;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.User.Level;
using GalsaNia.Scripts.UI;
using Newtonsoft.Json.Linq;
using Quatatia.Tests.Start;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Quatatia.Tests.Jobs
{
    /// <summary>
    /// Building in the park (job 3) and the player's progress (job 15), from the start: an object bought in the
    /// shop is dragged onto a park cell and placed, then moved, rotated and stored from its context menu, and
    /// placed again from its view in the warehouse window; two path tiles are laid beside the path; the ticket office is upgraded and
    /// the upgrade accelerated; an enclosure under construction is tapped and accelerated from its menu; XP past the
    /// next level raises the level (its friend gifts kept by the server) and meets the zoo level task, whose levels the
    /// ticket office's menu shows in the zoo level window; a park area is bought. The server stand-in takes the park's changes with the next
    /// batch (every 15 s).
    /// </summary>
    [Collection("Engine loop")]
    public class BuildingTests : IClassFixture<GameStart>
    {
        private readonly GameStart _game;

        public BuildingTests(GameStart game)
        {
            _game = game;
            // the popups the start brings (login reward, calendar ...) tapped away first: their own buttons collect
            // their rewards (the login reward's coins), which the balances a test then reads hold
            PopupManager popups = UnityEngine.Object.FindObjectOfType<PopupManager>();
            // ClosePopup always returns false and only closes the popup showing, so the wait ends
            // once no popup is active and none is queued; && binds tighter than ||, so ClosePopup
            // runs on every check.
            _game.RunUntil(() => ClosePopup(popups) || popups.GetActiveNotification() == null && !popups.HasNext());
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

        private GameEntity[] Paths()
        {
            return _game.Park.EntityManager.GetEntities().Where(e => e.HasModule<GroundDataProvider>()).ToArray();
        }

        private int[][] ServerPaths()
        {
            return _game.Server.State.Park["grounds"].Select(g => new[] { (int)g["cell_x"], (int)g["cell_y"] }).ToArray();
        }

        private long Xp
        {
            get { return _game.Service<IUserLevelProvider>().Level.Xp; }
        }

        private uint Premium
        {
            get { return _game.Service<IBalanceProvider>().GetBalance(Currency.Premium); }
        }

        /// <summary>
        /// The shop from the HUD's button, and the product's view in its item list: unless it shows there already (the
        /// shop a placement restores shows the placed item's category), the window's back button if it shows a
        /// category, the product's main category tapped among the window's category buttons, then its sub-category
        /// among the tabs the window shows then, unless that tab is on already (the window turns the first on).
        /// </summary>
        internal static ShopItemViewModel ShopItem(GameStart game, string productId)
        {
            Navigator navigator = UnityEngine.Object.FindObjectOfType<Navigator>();
            GameStart.Tap(MenuButtons.Instance, MenuButtons.Instance.ShowShop);
            game.RunUntil(() => navigator.GetComponentInChildren<ShopWindow>() != null, 5);
            ShopWindow shop = navigator.GetComponentInChildren<ShopWindow>();
            // This is a function, not a value, because the list's views change with each tap.
            // SingleOrDefault throws if two bound views show the product; views not bound yet (no
            // Item) are skipped.
            Func<ShopItemViewModel> item = () => shop.ItemListConfig.GetComponentsInChildren<ShopItemViewModel>().SingleOrDefault(v => v.Item != null && v.Item.Id.Value == productId);
            if (item() != null)
            {
                return item();
            }
            // The category buttons are hidden while the window shows a category's items. The back
            // button brings them back.
            if (!shop.CategoryListConfig.gameObject.activeInHierarchy)
            {
                GameStart.Tap(shop.BackButton, shop.OnWindowToggle);
            }
            ShopCategory[] categories = game.Service<IShopManager>().GetItem(productId).Categories.ToArray();
            Func<Component, ShopCategoryViewModel> category = list => list.GetComponentsInChildren<ShopCategoryViewModel>()
                .Single(v => v.Button != null && categories.Contains(v.Button.Category));
            category(shop.CategoryListConfig).GetComponent<Button>().OnPointerClick(new PointerEventData(EventSystem.current));
            Toggle tab = category(shop.CategoryTabsList).Toggle;
            if (!tab.isOn)
            {
                tab.OnPointerClick(new PointerEventData(EventSystem.current));
            }
            Assert.NotNull(item());
            return item();
        }

        /// <summary>
        /// A shop item dragged from its view in the shop window's list (ShopItem) into the park as DragIntoPark drags
        /// it (placing goes on beside the one placed: from the warehouse while it holds the product, else bought again);
        /// whether its confirm button could be tapped.
        /// </summary>
        internal static bool DragFromShop(GameStart game, string productId, int x, int y, int placed = 1)
        {
            return DragIntoPark(game, ShopItem(game, productId).GetComponent<DragObject>(), x, y, placed);
        }

        /// <summary>A stored product dragged from its view in the warehouse window's list into the park.</summary>
        private void DragFromWarehouse(string productId, int x, int y, int placed)
        {
            Navigator navigator = UnityEngine.Object.FindObjectOfType<Navigator>();
            GameStart.Tap(MenuButtons.Instance.WarehouseButton, MenuButtons.Instance.ShowWarehouse);
            _game.RunUntil(() => navigator.GetComponentInChildren<WarehouseWindow>() != null, 5);
            // Single throws unless the warehouse window shows exactly one view of the product.
            WarehouseProductViewModel view = navigator.GetComponentInChildren<WarehouseWindow>().ListConfig.GetComponentsInChildren<WarehouseProductViewModel>()
                .Single(v => v.Data != null && v.Data.ProductId == productId);
            Assert.True(DragIntoPark(_game, view.GetComponent<DragObject>(), x, y, placed));
        }

        /// <summary>
        /// A list item's drag into the park (the cell brought into view first): the finger held on the item's view (its
        /// DragObject) and moved over the park's ground at the cell, then the placement's confirm button as often as
        /// given (placing goes on beside the one placed while the warehouse holds the product, or it may be bought
        /// again: the player stops there), each time it can be tapped (where the object may stand); whether it could be
        /// tapped each time (else the player cancels).
        /// </summary>
        internal static bool DragIntoPark(GameStart game, DragObject drag, int x, int y, int placed)
        {
            // This is the cell's middle, e.g. cell (24, 27) gives (24.5, 0, 27.5). The same point
            // is used for the finger below.
            game.Show(new Vector3(x + 0.5f, 0f, y + 0.5f));
            PointerEventData finger = new PointerEventData(EventSystem.current);
            drag.OnBeginDrag(finger);
            game.RunFor(0.3);
            // the finger over the cell, on the park's ground
            GameStart.MoveFinger(finger, new Vector3(x + 0.5f, 0f, y + 0.5f));
            drag.OnDrag(finger);
            bool confirmable = true;
            // This stops at the first confirm button that cannot be tapped. With placed at 0
            // nothing is confirmed and the result stays true.
            for (int i = 0; i < placed && confirmable; i++)
            {
                game.RunFor(0.3);
                // the confirm button's click (ConfirmInputMode, as the placement bar's prefab wires it)
                PlacementButtonProvider buttons = UnityEngine.Object.FindObjectOfType<PlacementButtonProvider>();
                confirmable = buttons.ConfirmButton.Button.interactable;
                if (confirmable)
                {
                    GameStart.Tap(buttons.ConfirmButton.Button, buttons.ConfirmInputMode);
                }
            }
            game.RunFor(0.3);
            // The placement mode still runs if a confirm button could not be tapped or another
            // placement is offered after the last one. Cancelling it leaves the default input
            // mode, which later steps and the refusal test expect.
            if (!game.Service<IInputManager>().IsDefaultInputMode())
            {
                PlacementButtonProvider buttons = UnityEngine.Object.FindObjectOfType<PlacementButtonProvider>();
                GameStart.Tap(buttons.CancelButton.Button, buttons.CancelInputMode);
            }
            // True only if every confirm, up to the count given, could be tapped.
            return confirmable;
        }

        /// <summary>A tap on the entity's pin of the type given, once it shows (the entity brought into view).</summary>
        private void TapPin(GameEntity entity, string pinType)
        {
            _game.Show(entity.Spatial.Cell.ToWorldPos());
            Func<Pin> pin = () => UnityEngine.Object.FindObjectsOfType<Pin>().FirstOrDefault(p => p.Config != null && p.Config.PinType == pinType && p.Config.PinProvider == entity.GetModule<PinModule>());
            // This waits up to 15 s; the pin's config must belong to this entity's pin module.
            _game.RunUntil(() => pin() != null, 15);
            pin().OnPointerClick(new PointerEventData(EventSystem.current));
            _game.RunFor(0.3);
        }

        /// <summary>The popup of the type given, once the popups shown before it are closed.</summary>
        private T Popup<T>() where T : UnityEngine.Component, INotification
        {
            PopupManager popups = UnityEngine.Object.FindObjectOfType<PopupManager>();
            // The order matters: once the wanted type is active, the || stops before ClosePopup,
            // so that popup stays open. Any other popup in front of it is closed on each check.
            _game.RunUntil(() => popups.GetActiveNotification() is T || ClosePopup(popups), 10);
            // The cast throws if a popup of another type is active when the wait ends; if none is
            // active, it gives null.
            return (T)popups.GetActiveNotification();
        }

        /// <summary>A tap on the first button (yes, ok) of the popup of the type given, once the popups shown before
        /// it are closed.</summary>
        private T TapPopup<T>() where T : UnityEngine.Component, INotification
        {
            T popup = Popup<T>();
            // its buttons are in its ButtonGroup (AbstractNotification)
            popup.GetComponentsInChildren<LayoutGroup>().First(g => g.name == "ButtonGroup").GetComponentInChildren<Button>()
                .OnPointerClick(new PointerEventData(EventSystem.current));
            // This waits until the tapped popup is no longer the active one.
            _game.RunUntil(() => UnityEngine.Object.FindObjectOfType<PopupManager>().GetActiveNotification() != popup, 5);
            return popup;
        }

        /// <summary>Closes the popup showing (the login reward's, the calendar's ...); false.</summary>
        private static bool ClosePopup(PopupManager popups)
        {
            if (popups.GetActiveNotification() != null)
            {
                INotification active = popups.GetActiveNotification();
                // The active popup must be a Component for the tap.
                GameStart.Tap((Component)active, active.Close);
            }
            // Always false, so a wait condition can call it for its effect alone without ending
            // the wait.
            return false;
        }

        /// <summary>The item's view in the shop (ShopItem), its buy button, the buy popup's, the shop closed.</summary>
        private void BuyInShop(string productId)
        {
            ShopItemViewModel view = ShopItem(_game, productId);
            ShopWindow shop = view.GetComponentInParent<ShopWindow>();
            GameStart.Tap(view.BuyButton, view.ItemSelected);
            BuyItemNotification popup = Popup<BuyItemNotification>();
            GameStart.Tap(popup.BuyButton, popup.Buy);
            _game.RunUntil(() => UnityEngine.Object.FindObjectOfType<PopupManager>().GetActiveNotification() != (INotification)popup, 5);
            // The shop is closed, so the warehouse button can be tapped next.
            GameStart.Tap(shop, shop.OnCloseClicked);
            _game.RunFor(0.3);
        }

        [Fact]
        public void ObjectsArePlacedMovedRotatedStoredAndPlacedAgainAndTheTicketOfficeUpgraded()
        {
            uint coins = Coins;
            long xp = Xp;
            Assert.True(DragFromShop(_game, "lantern", 24, 27));
            GameEntity lantern = Decorations("lantern").Single();
            Assert.Equal(coins - 40, Coins);

            _game.TapContextMenu(lantern, "icon_drehen_verschieben");
            _game.ClickPark(22, 27);
            PlacementButtonProvider buttons = UnityEngine.Object.FindObjectOfType<PlacementButtonProvider>();
            GameStart.Tap(buttons.RotateButton.Button, buttons.Rotate);
            // After the move to (22, 27) and a rotation, the lantern must still be placeable
            // there.
            Assert.True(buttons.ConfirmButton.Button.interactable);
            GameStart.Tap(buttons.ConfirmButton.Button, buttons.ConfirmInputMode);

            // two path tiles bought and placed one after the other, the first above the path's end (36, 28)
            int paths = Paths().Length;
            Assert.True(DragFromShop(_game, "path_stone", 36, 32, 2));
            // This relies on new entities coming after the existing ones in the entity manager's
            // list.
            int[][] placed = Paths().Skip(paths).Select(p => new[] { p.Spatial.Cell.X, p.Spatial.Cell.Y }).ToArray();
            Assert.Equal(2, placed.Length);
            // Only the first tile's cell is given; the second goes wherever the placement offers
            // it next.
            Assert.Equal(new[] { 36, 32 }, placed[0]);
            // 40 for the lantern and 5 for each of the two path tiles: 50 coins in all.
            Assert.Equal(coins - 40 - 2 * 5, Coins);
            // the xp flies to the level bar first
            _game.RunUntil(() => Xp == xp + 3, 5);

            _game.RunUntil(() => ServerDecorations("lantern").Any(d => (int)d["cell_x"] == 22) && ServerPaths().Length == paths + 2, 20);
            Assert.Equal(new[] { 22, 27 }, new[] { lantern.Spatial.Cell.X, lantern.Spatial.Cell.Y });
            // The rotation is compared as a float with the client's.
            Assert.Equal(lantern.Spatial.Rotation, (float)ServerDecorations("lantern").Single()["rotation"]);
            // Same cells in the same order as on the client.
            Assert.Equal(placed, ServerPaths().Skip(paths));
            // the XP the staff's work in the park may have added meanwhile reaches the server with the next batch
            _game.RunUntil(() => Xp == (long)User["current_xp"], 20);

            // the upgrade (10 s) accelerated at once costs the hour begun, though the batch arrives after its end
            uint premium = Premium;
            GameEntity office = _game.Service<ITicketOfficeManager>().TicketOffice;
            UpgradeModule upgrades = office.GetModule<UpgradeModule>();
            TapPin(office, "availableUpgrade");
            // its popup tells by how much the office's money grows (1000 more, to the 2000 it then holds)
            Assert.Equal("Upgrade the ticket office? It then holds 1000 coins more.", Popup<StandardNotification>().TextLabel.text);
            TapPopup<StandardNotification>();
            Assert.True(upgrades.IsUpgrading());
            TapPin(office, "accelerateUpgrade");
            TapPopup<StandardNotification>();
            Assert.False(upgrades.IsUpgrading());
            Assert.Equal(1, upgrades.CurrentStage);
            // The acceleration costs 2 premium.
            Assert.Equal(premium - 2, Premium);

            // the second path piece, drawn into the ground (no object of its own), tapped by the finger on its cells:
            // its menu's remove button takes it away (on the server with the next batch)
            GameEntity piece = Paths().Last();
            _game.TapContextMenu(piece, "icon_back_to_inventory");
            Assert.DoesNotContain(piece, Paths());

            // the lantern stored, another bought into the warehouse, and both placed from there: each grants its
            // placement xp while the warehouse holds a bought one (WarehouseManager.InternalRemoveProduct)
            _game.TapContextMenu(lantern, "icon_back_to_inventory");
            Assert.Empty(Decorations("lantern"));
            // The stored lantern is the only one in the warehouse before the next is bought.
            Assert.Equal(1, _game.Service<IProductManager>().GetWarehouse().GetProductCount("lantern"));
            BuyInShop("lantern");
            // XP is read after buying, so only the two placements from the warehouse count, 1
            // each.
            xp = Xp;
            DragFromWarehouse("lantern", 24, 27, 2);
            Assert.Equal(2, Decorations("lantern").Length);
            Assert.Contains(Decorations("lantern"), l => l.Spatial.Cell.X == 24 && l.Spatial.Cell.Y == 27);
            _game.RunUntil(() => Xp == xp + 2, 5);

            var serverOffice = _game.Server.State.Park["buildings"].First(b => (string)b["building_id"] == "ticket_office");
            // Two tiles were laid and one removed, so the server holds one path more than at the
            // start.
            _game.RunUntil(() => ServerDecorations("lantern").Length == 2 && (int?)serverOffice["upgrade_stage"] == 1 && ServerPaths().Length == paths + 1, 20);
            // The 1000 the upgrade adds make 2000.
            Assert.Equal(2000, office.GetModule<BuildingDataProvider>().Data.TicketOfficeInfo.MaxMoney);
            Assert.Equal(2000, (double)serverOffice["ticket_office_info"]["max_money"]);
            // Both stored lanterns were placed, so the server's warehouse count is back to 0.
            Assert.Equal(0, (int)((JArray)User["Warehouse"]).First(p => (string)p["product_id"] == "lantern")["count"]);
            // the XP the staff's work in the park may have added meanwhile, and the premium the cashback event pays
            // back as it ends (its deactivation), reach the server with the next batch
            _game.RunUntil(() => Xp == (long)User["current_xp"] && (int)Premium == _game.Server.State.Balance("premium"), 20);
        }

        [Fact]
        public void AParkAreaIsBoughtAndXpPastTheNextLevelRaisesTheLevelAndTheZooLevel()
        {
            IExtensionManager extensions = _game.Service<IExtensionManager>();
            Assert.False(extensions.IsPositionUnlocked(70, 10));
            uint coins = Coins;
            // the east area lies beyond the screen: the player drags the park (the camera follows the finger) until
            // the area's point at its middle (80, 24) shows, taps it and buys the area, then drags the park back
            Transform rig = Camera.main.transform.parent;
            Vector3 start = rig.position;
            _game.DragPark(new Vector3(50, 0, 30), new Vector3(30, 0, 30));
            // The camera follows the finger, so dragging it 20 to the left (x 50 to 30) moves the
            // rig 20 the other way.
            Assert.InRange(rig.position.x - start.x, 19.9f, 20.1f);
            // A second 20 (x 70 to 50) makes 40 in all, which brings (80, 24) into view.
            _game.DragPark(new Vector3(70, 0, 30), new Vector3(50, 0, 30));
            _game.ClickPark(80, 24);
            TapPopup<StandardNotification>();
            Assert.True(extensions.IsPositionUnlocked(70, 10));
            // The east area costs 1000 coins.
            Assert.Equal(coins - 1000, Coins);
            // Two drags of 20 back to the right undo the 40.
            _game.DragPark(new Vector3(60, 0, 30), new Vector3(80, 0, 30));
            _game.DragPark(new Vector3(40, 0, 30), new Vector3(60, 0, 30));
            Assert.InRange(Vector3.Distance(start, rig.position), 0f, 0.1f);

            // a placement's drag (a hedge from the shop) near the screen's right border scrolls the camera that way;
            // the finger back in the middle and lifted, the placement cancelled and the shop it brings back closed,
            // the player drags the park back
            DragObject hedge = ShopItem(_game, "hedge").GetComponent<DragObject>();
            PointerEventData finger = new PointerEventData(EventSystem.current);
            hedge.OnBeginDrag(finger);
            _game.RunFor(0.3);
            GameStart.MoveFinger(finger, new Vector3(24.5f, 0f, 30.5f));
            hedge.OnDrag(finger);
            _game.RunFor(0.3);
            Vector3 placing = rig.position;
            // A screen point 5 pixels inside the right border, where dragging a placement scrolls
            // the camera.
            GameStart.MoveFinger(finger, new Vector2(Screen.width - 5, Screen.height / 2f));
            hedge.OnDrag(finger);
            _game.RunFor(0.5);
            float scrolled = rig.position.x - placing.x;
            Assert.True(scrolled > 1, "not scrolled: " + scrolled);
            // The scroll moves the rig along x only.
            Assert.Equal(placing.z, rig.position.z);
            GameStart.MoveFinger(finger, new Vector2(Screen.width / 2f, Screen.height / 2f));
            hedge.OnDrag(finger);
            hedge.OnEndDrag(finger);
            _game.RunFor(0.3);
            // Exact equality: once the finger is back in the middle and lifted, the camera does
            // not move on.
            Assert.Equal(scrolled, rig.position.x - placing.x);
            PlacementButtonProvider placement = UnityEngine.Object.FindObjectOfType<PlacementButtonProvider>();
            // Cancelling a placement started from the shop opens the shop window again.
            ShopWindow reopened = _game.Window<ShopWindow>(() => GameStart.Tap(placement.CancelButton.Button, placement.CancelInputMode));
            GameStart.Tap(reopened, reopened.OnCloseClicked);
            _game.RunFor(0.3);
            // A drag of the same length the other way takes back the scroll.
            _game.DragPark(new Vector3(30, 0, 30), new Vector3(30 + scrolled, 0, 30));
            Assert.InRange(Vector3.Distance(start, rig.position), 0f, 0.1f);

            IUserLevelProvider level = _game.Service<IUserLevelProvider>();
            IZooLevelManager zooLevel = _game.Service<IZooLevelManager>();
            // The start state: player level 3 and zoo level 1, so the hedge's XP raises the player
            // to level 4.
            Assert.Equal(3, level.Level.Level);
            Assert.Equal(1, zooLevel.ZooLevel);
            Assert.True(DragFromShop(_game, "hedge", 24, 30));
            _game.RunUntil(() => level.Level.Level == 4, 10);
            // The level up popup comes before the friend gift popup.
            TapPopup<LevelUpNotification>();
            VOFriendGiftSelection gifts = _game.Service<IFriendsManager>().FriendsInfo.PendingFriendGifts.Last();
            Assert.Equal(3, gifts.ProductIds.Length);
            // the gift popup's reroll button draws the selection's products anew, for a premium
            uint premium = Premium;
            ChooseFriendGiftNotification choose = Popup<ChooseFriendGiftNotification>();
            GameStart.Tap(choose.RerollPrice, choose.RerollGifts);
            // The reroll costs 1 premium.
            Assert.Equal(premium - 1, Premium);
            // the rerolled products show as the popup's cards, one after the other; the player taps the first: it is
            // added to the warehouse and the selection is gone
            Func<FriendGiftViewModel[]> cards = () => choose.SelectionListConfig.GetComponentsInChildren<FriendGiftViewModel>().Where(v => v.Gift != null).ToArray();
            _game.RunUntil(() => cards().Length == 3, 5);
            // The gifts were read before the reroll, so this only holds if the reroll replaces the
            // products in the same selection object.
            Assert.Equal(gifts.ProductIds, cards().Select(c => (string)c.Gift.Product.Id));
            // the server keeps the level's selection, rerolled alike
            Func<JToken> serverGifts = () => User["pending_friend_gifts"].SingleOrDefault(g => (string)g["_id"] == gifts.Id.Value);
            // The 20 s wait is longer than the 15 s between batches.
            _game.RunUntil(() => serverGifts() != null && serverGifts()["product_ids"].Select(p => (string)p).SequenceEqual(gifts.ProductIds), 20);
            // The server's field is named "Level", with a capital L.
            Assert.Equal(4, (int)serverGifts()["Level"]);
            string chosen = gifts.ProductIds[0];
            int stored = _game.Service<IProductManager>().GetWarehouse().GetProductCount(chosen);
            GameStart.Tap(cards()[0], cards()[0].OnClick);
            Assert.Equal(stored + 1, _game.Service<IProductManager>().GetWarehouse().GetProductCount(chosen));
            Assert.DoesNotContain(gifts, _game.Service<IFriendsManager>().FriendsInfo.PendingFriendGifts);
            // the mayor's zoo level task is met at level 4: its reward raises the zoo level
            TapPopup<RedeemTaskNotification>();
            _game.RunUntil(() => zooLevel.ZooLevel == 2, 5);

            _game.RunUntil(() => (int)User["current_level"] == 4 && (int)User["zoo_level"] == 2
                && _game.Server.State.Park["unlocked_extensions"].Any(e => (string)e == "extension_east"), 20);
            // 1000 for the area and 50 for the hedge.
            Assert.Equal(coins - 1000 - 50, Coins);
            // The chosen selection is gone from the server after the next batch.
            _game.RunUntil(() => serverGifts() == null, 20);
            JToken serverStored = ((JArray)User["Warehouse"]).FirstOrDefault(p => (string)p["product_id"] == chosen);
            // A product the server's warehouse does not list counts as 0.
            Assert.Equal(stored + 1, serverStored == null ? 0 : (int)serverStored["count"]);
            Assert.Equal((int)Premium, _game.Server.State.Balance("premium"));

            // the ticket office's menu opens the zoo level window: a view for each zoo level of the data's tasks, the
            // player's marked as the current one, the next locked
            GameEntity office = _game.Service<ITicketOfficeManager>().TicketOffice;
            ZooLevelWindow window = _game.Window<ZooLevelWindow>(() => _game.TapContextMenu(office, "icon_level"));
            ZooLevelViewModel[] views = window.ZooLevelList.GetComponentsInChildren<ZooLevelViewModel>();
            // This takes the new zoo level from the first redeem action of each zoo level task in
            // the server's task data.
            var levels = _game.Server.State.Template("tasks", "getTaskData").SelectTokens("$..[?(@.task_type == 'ZooLevel')].redeem_info.actions[0].new_zoo_level");
            // Sorted ascending, in the order the window lists its views.
            Assert.Equal(levels.Select(l => (int)l).OrderBy(l => l).Select(l => l.ToString()), views.Select(v => v.Level.text));
            Assert.Equal(User["zoo_level"].ToString(), views.Single(v => v.Current.gameObject.activeSelf).Level.text);
            // Only the levels above the player's zoo level are checked for the lock.
            Assert.All(views.Where(v => int.Parse(v.Level.text) > zooLevel.ZooLevel), v => Assert.True(v.Locked.gameObject.activeSelf));
            // a locked level's view shows its level once (its current level's label not beside it)
            Assert.All(views.Where(v => v.Locked.gameObject.activeSelf), v => Assert.Equal(new[] { v.Level.text },
                v.GetComponentsInChildren<Text>(true).Where(t => t.gameObject.activeInHierarchy && t.text.Length > 0).Select(t => t.text)));
            GameStart.Tap(window, window.OnCloseClicked);
        }

        [Fact]
        public void AnEnclosureUnderConstructionIsAcceleratedFromItsMenuAndAnotherObjectMovedAfter()
        {
            uint coins = Coins;
            uint premium = Premium;
            Func<GameEntity[]> enclosures = () => _game.Park.EntityManager.GetEntities().Where(e => e.HasModule<EnclosureDataProvider>()).ToArray();
            GameEntity[] before = enclosures();
            Assert.True(DragFromShop(_game, "enclosure_grass", 22, 21));
            GameEntity enclosure = enclosures().Except(before).Single();
            EntityConstructionModule construction = enclosure.GetModule<EntityConstructionModule>();
            Assert.True(construction.UnderConstruction);
            // The grass enclosure costs 300 coins.
            Assert.Equal(coins - 300, Coins);

            // tapped while under construction: its construction menu, whose fast forward button (the popup's yes)
            // finishes it for premium
            _game.TapContextMenu(enclosure, "icon_fast_forward");
            TapPopup<StandardNotification>();
            Assert.False(construction.UnderConstruction);
            // Only that premium was spent is checked, not how much.
            Assert.True(Premium < premium);

            // built, it is turned a quarter from its menu, then extended from its menu: a piece beside it (where the
            // extension mode offers one) confirmed adds its cells to the enclosure's and to its space for its extension
            // price; the next piece offered is cancelled
            EnclosureDataProvider data = enclosure.GetModule<EnclosureDataProvider>();
            int space = data.Data.Space;
            int cells = enclosure.Spatial.LocalCells.Count();
            _game.TapContextMenu(enclosure, "icon_drehen_verschieben");
            PlacementButtonProvider buttons = UnityEngine.Object.FindObjectOfType<PlacementButtonProvider>();
            GameStart.Tap(buttons.RotateButton.Button, buttons.Rotate);
            GameStart.Tap(buttons.ConfirmButton.Button, buttons.ConfirmInputMode);
            Cell[] footprint = enclosure.Spatial.OccupiedCells.ToArray();
            coins = Coins;
            _game.TapContextMenu(enclosure, "icon_enlargen_enclosure");
            // The cast throws unless the menu's button switched to the extension mode. The piece's
            // cells are read before confirming, since the mode then offers the next piece.
            Cell[] piece = ((EnclosureExtensionInputMode)_game.Service<IInputManager>().GetCurrentInputMode()).OccupiedCells.ToArray();
            GameStart.Tap(buttons.ConfirmButton.Button, buttons.ConfirmInputMode);
            _game.RunFor(0.3);
            // This cancels the next piece the extension mode offers after the first is confirmed.
            GameStart.Tap(buttons.CancelButton.Button, buttons.CancelInputMode);
            _game.RunFor(0.3);
            Assert.Equal(space + 2, data.Data.Space);
            Assert.Equal(1, data.Data.Extensions);
            // One piece adds 16 local cells but only 2 to the space, e.g. space 10 would become
            // 12.
            Assert.Equal(cells + 16, enclosure.Spatial.LocalCells.Count());
            // The cells are sorted on both sides, so the order the spatial module lists them in
            // does not matter.
            Assert.Equal(footprint.Concat(piece).OrderBy(c => c), enclosure.Spatial.OccupiedCells.OrderBy(c => c));
            // The extension piece costs 100 coins.
            Assert.Equal(coins - 100, Coins);
            // the finger on a cell the extension added (beyond the base's model) opens its menu there
            Cell added = enclosure.Spatial.OccupiedCells.First(c => !footprint.Contains(c));
            _game.ClickPark(added.X, added.Y);
            _game.ContextMenuAt(enclosure, new[] { added });
            // A tap on another cell closes the menu; the wait below makes sure it is gone.
            _game.ClickPark(29, 27);
            _game.RunUntil(() => UnityEngine.Object.FindObjectOfType<ContextMenuBase>() == null, 5);

            // another object's menu opens after it: the flower bed moved
            GameEntity bed = Decorations("flower_bed").Single();
            _game.TapContextMenu(bed, "icon_drehen_verschieben");
            _game.ClickPark(33, 30);
            Assert.True(buttons.ConfirmButton.Button.interactable);
            GameStart.Tap(buttons.ConfirmButton.Button, buttons.ConfirmInputMode);
            Assert.Equal(new[] { 33, 30 }, new[] { bed.Spatial.Cell.X, bed.Spatial.Cell.Y });

            // the kiosk moved off the path: no longer connected to the entrance (its simulation tells), on both sides
            GameEntity kiosk = _game.Park.EntityManager.GetEntities().Single(e => e.HasModule<BuildingDataProvider>() && e.GetModule<BuildingDataProvider>().Data.building_id == "store_kiosk");
            _game.TapContextMenu(kiosk, "icon_drehen_verschieben");
            // (50, 40) lies away from the path.
            _game.ClickPark(50, 40);
            GameStart.Tap(buttons.ConfirmButton.Button, buttons.ConfirmInputMode);
            _game.RunUntil(() => !kiosk.GetModule<BuildingDataProvider>().Data.ConnectedToEntrance, 5);
            Func<JToken> serverKiosk = () => _game.Server.State.Park["buildings"].Single(b => (string)b["building_id"] == "store_kiosk");
            // The nullable cast gives null while the field is missing, and null == false is false,
            // so the wait needs the field present and false.
            _game.RunUntil(() => (bool?)serverKiosk()["connected_to_entrance"] == false, 20);
            Assert.Equal(new[] { 50, 40 }, new[] { (int)serverKiosk()["cell_x"], (int)serverKiosk()["cell_y"] });

            // on the server: the enclosure built where it stands, its construction finished and paid, extended as
            // the client's (space, cells, its cell), the bed moved
            string id = data.Id;
            Func<JToken> serverEnclosure = () => _game.Server.State.Park["enclosures"].FirstOrDefault(e => (string)e["_id"] == id);
            _game.RunUntil(() => serverEnclosure() != null && serverEnclosure()["completion_time"] == null && serverEnclosure()["Extensions"] != null
                && (int)ServerDecorations("flower_bed").Single()["cell_x"] == 33, 20);
            Assert.Equal(new[] { enclosure.Spatial.Cell.X, enclosure.Spatial.Cell.Y }, new[] { (int)serverEnclosure()["cell_x"], (int)serverEnclosure()["cell_y"] });
            Assert.Equal(data.Data.Space, (int)serverEnclosure()["Space"]);
            Assert.Equal(1, (int)serverEnclosure()["Extensions"]);
            // The server keeps the cells as Base64 of the client's serialized enclosure data, so
            // the two are compared byte for byte.
            Assert.Equal(Convert.ToBase64String(data.Serialize()), (string)serverEnclosure()["Cells"]);
            Assert.Equal(30, (int)ServerDecorations("flower_bed").Single()["cell_y"]);
            Assert.Equal((int)Premium, _game.Server.State.Balance("premium"));
            Assert.Equal((int)Coins, _game.Server.State.Balance("default"));

            // turned a quarter more from its menu, it is found where its model shows, on its own cells
            _game.TapContextMenu(enclosure, "icon_drehen_verschieben");
            GameStart.Tap(buttons.RotateButton.Button, buttons.Rotate);
            GameStart.Tap(buttons.ConfirmButton.Button, buttons.ConfirmInputMode);
            _game.ContextMenuAt(enclosure, _game.TapPark(enclosure));
            _game.ClickPark(29, 27);
            _game.RunUntil(() => UnityEngine.Object.FindObjectOfType<ContextMenuBase>() == null, 5);
        }

        [Fact]
        public void APathOntoThePathAndATreeOntoTheBenchAreRefused()
        {
            uint coins = Coins;
            int paths = Paths().Length;
            int serverPaths = ServerPaths().Length;
            int trees = Decorations("tree_oak").Length;
            int inWarehouse = _game.Service<IProductManager>().GetWarehouse().GetProductCount("tree_oak");

            // the path's middle tile lies on (36, 24), the bench on (35, 25): the confirm button cannot be tapped there
            Assert.False(DragFromShop(_game, "path_stone", 36, 24));
            Assert.False(DragFromShop(_game, "tree_oak", 35, 25));

            Assert.Equal(paths, Paths().Length);
            Assert.Equal(trees, Decorations("tree_oak").Length);
            Assert.Equal(coins, Coins);
            Assert.Equal(inWarehouse, _game.Service<IProductManager>().GetWarehouse().GetProductCount("tree_oak"));
            Assert.True(_game.Service<IInputManager>().IsDefaultInputMode());
            Assert.Equal(serverPaths, ServerPaths().Length);
            // No oak tree is on the server, from the start on.
            Assert.Empty(ServerDecorations("tree_oak"));
        }
    }
}
