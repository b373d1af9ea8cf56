using System;
using System.Collections.Generic;
using System.Linq;
using Alvario.Modules.Core;
using Alvario.Modules.Payment;
using Assets.Quatatia.Payment.Premium.Scripts;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Convertibles.Scripts;
using GalsaNia.Quatatia.Modules.Items.Products.Shop;
using GalsaNia.Quatatia.Modules.Items.Warehouse;
using GalsaNia.Quatatia.Modules.Items.Warehouse.Scripts;
using GalsaNia.Quatatia.Modules.Items.ProductParts.Scripts;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Shop.Notifications;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Modules.Windows.Scripts;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Premium;
using GalsaNia.Quatatia.Payment.Premium.Scripts;
using GalsaNia.Quatatia.Payment.SpecialOffers;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.WebServices.Batches;
using Newtonsoft.Json.Linq;
using Quatatia.Alvario.Ads;
using Quatatia.Tests.Start;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Quatatia.Tests.Jobs
{
    /// <summary>
    /// Jobs 4 and 13 from the start: the shop, the warehouse and its items, the currencies and payments. What the
    /// client pays, the server stand-in takes in the same currency from its own templates.
    /// </summary>
    [Collection("Engine loop")]
    public class ShopTests : IClassFixture<GameStart>
    {
        private readonly GameStart _game;
        private readonly PopupManager _popups;

        /// <summary>
        /// xUnit builds a new instance for every test while the GameStart fixture is shared by the
        /// whole class, so this runs before each test on the game state the earlier tests left
        /// behind.
        /// </summary>
        public ShopTests(GameStart game)
        {
            _game = game;
            _popups = UnityEngine.Object.FindObjectOfType<PopupManager>();
            // the popups the start brings (login reward, calendar ...) are closed unanswered
            _game.RunUntil(() =>
            {
                // One popup is closed per frame; HasNext keeps the loop going while more are
                // queued behind the active one.
                if (_popups.GetActiveNotification() != null)
                {
                    _popups.GetActiveNotification().Close();
                }
                return _popups.GetActiveNotification() == null && !_popups.HasNext();
            });
        }

        /// <summary>
        /// Looked up on every read, never cached.
        /// </summary>
        private IBalanceProvider Balance
        {
            get { return _game.Service<IBalanceProvider>(); }
        }

        private WarehouseCounts Warehouse
        {
            // A new reader on every read; it holds no counts itself.
            get { return new WarehouseCounts(_game); }
        }

        private int ServerBalance(Currency currency)
        {
            // The server keys its balances by the currency's lower-case name, e.g.
            // Currency.Premium reads "premium".
            return _game.Server.State.Balance(currency.ToString().ToLowerInvariant());
        }

        private void AssertBalancesEqual()
        {
            foreach (Currency currency in new[] { Currency.Default, Currency.Premium, Currency.Dust })
            {
                // The client's balance is a uint and the server's an int; the cast lets
                // Assert.Equal compare them as one type.
                Assert.Equal((int)Balance.GetBalance(currency), ServerBalance(currency));
            }
        }

        /// <summary>Sends the player's batch as soon as the one before is answered (as the batch timer does every
        /// 15 s), until the condition holds.</summary>
        private void Send(Func<bool> done)
        {
            // Taken once: the same batch object is executed and checked on every frame.
            ExecutionBatch batch = _game.Service<IBatchManager>().LazyBatch;
            _game.RunUntil(() =>
            {
                // Execute is called every frame, not on the timer. The condition also needs
                // nothing queued and nothing executing, so every call sent before it has been
                // answered.
                batch.Execute();
                return done() && batch.QueuedBatch == null && batch.ExecutingBatch == null;
            }, 15);
        }

        /// <summary>Taps the first button of the popup shown (a confirmation's "Yes").</summary>
        private void TapPopupButton()
        {
            StandardNotification popup = _game.PopupShown<StandardNotification>(5);
            popup.ButtonGroup.GetComponentInChildren<Button>().OnPointerClick(new PointerEventData(EventSystem.current));
            // The cast makes this a plain reference comparison through the interface, so any other
            // active popup, or none, ends the wait.
            _game.RunUntil(() => _popups.GetActiveNotification() != (INotification)popup, 5);
        }

        /// <summary>The item's view in the shop (BuildingTests.ShopItem: its category, then its sub-category tapped),
        /// its buy button, the buy popup's; then the shop closed (unless a popup closed it).</summary>
        private void BuyFromShop(string productId)
        {
            // The shop is opened on the way to the item.
            ShopItemViewModel view = BuildingTests.ShopItem(_game, productId);
            ShopWindow shop = view.GetComponentInParent<ShopWindow>();
            GameStart.Tap(view.BuyButton, view.ItemSelected);
            BuyItemNotification popup = _game.PopupShown<BuyItemNotification>(5);
            // its buy button, or the one it shows in that one's place while the item cannot be bought (too few coins)
            GameStart.Tap(popup.BuyButton.gameObject.activeSelf ? popup.BuyButton : popup.BuyLockedButton, popup.Buy);
            _game.RunUntil(() => _popups.GetActiveNotification() != (INotification)popup, 5);
            // A popup from the purchase may already have closed the shop; closing it again is
            // skipped.
            if (shop.gameObject.activeInHierarchy)
            {
                GameStart.Tap(shop, shop.OnCloseClicked);
            }
        }

        [Fact]
        public void ABenchAFountainAndAPalmAreBoughtEachOffItsOwnPriceIntoTheWarehouse()
        {
            uint coins = Balance.GetBalance(Currency.Default);
            uint premium = Balance.GetBalance(Currency.Premium);
            int benches = Warehouse.Client("bench");
            int fountains = Warehouse.Client("fountain");
            int palms = Warehouse.Client("tree_palm");

            // the bench and the fountain under the decorations' Special, the palm under their Trees
            BuyFromShop("bench");
            // the fountain costs coins and premium (a composite price); the palm's popup still shows after it
            BuyFromShop("fountain");
            BuyFromShop("tree_palm");
            // The palm is bought last, so once its count reaches the server and nothing is
            // pending, the bench and the fountain have arrived as well.
            Send(() => Warehouse.Server("tree_palm") == palms + 1);

            // The coins' 50 and 300 and the premium's 3 and 2 of the three prices; the bench alone
            // costs 50 coins.
            Assert.Equal(coins - 50 - 300, Balance.GetBalance(Currency.Default));
            Assert.Equal(premium - 3 - 2, Balance.GetBalance(Currency.Premium));
            AssertBalancesEqual();
            Assert.Equal(benches + 1, Warehouse.Client("bench"));
            Assert.Equal(benches + 1, Warehouse.Server("bench"));
            Assert.Equal(fountains + 1, Warehouse.Client("fountain"));
            Assert.Equal(fountains + 1, Warehouse.Server("fountain"));
            // The palm's server count needs no assert: Send waited for it.
            Assert.Equal(palms + 1, Warehouse.Client("tree_palm"));

            // the rabbit's view in the animals' list (one of the list's views that showed the decorations' counts),
            // the rabbit held 0 times in the warehouse: its count not shown
            ShopItemViewModel rabbit = BuildingTests.ShopItem(_game, "product_rabbit");
            Assert.Equal(0, Warehouse.Client("product_rabbit"));
            // The text is passed as the message so a failure shows the count that was visible.
            Assert.False(rabbit.Count.gameObject.activeInHierarchy, rabbit.Count.text);
            ShopWindow shop = rabbit.GetComponentInParent<ShopWindow>();
            // the list's spare views (the trees' tab listed more) show none of their last item's name or buy button
            ShopItemViewModel[] spare = shop.ItemListConfig.GetComponentsInChildren<ShopItemViewModel>().Where(v => v.Item == null).ToArray();
            Assert.NotEmpty(spare);
            Assert.All(spare, v => Assert.False(v.Name.gameObject.activeInHierarchy || v.BuyButton.gameObject.activeInHierarchy, v.Name.text));
            GameStart.Tap(shop, shop.OnCloseClicked);
        }

        [Fact]
        public void BuyingWithTooLittleMoneyShowsTheAlertAndChangesNothing()
        {
            uint coins = Balance.GetBalance(Currency.Default);
            // A precondition of the test: the balance must stay below 9000 coins for the gold
            // statue's purchase to hit the balance alert.
            Assert.True(coins < 9000);

            BuyFromShop("statue_gold");
            StandardNotification alert = _game.PopupShown<StandardNotification>(5);
            // This flushes anything queued, so the server counts below show that nothing was sent
            // for the statue.
            Send(() => true);

            Assert.Equal(GameStart.Shown("purchase_error_balance_default_title"), ((StandardNotificationData)alert.GetData()).Title);
            GameStart.Tap(alert, alert.Close);
            // the bench's buy popup then (the same popup; the coins there are buy a bench) shows its buy button and none
            // of the statue's "Not enough money" (the locked button's label); closed unanswered
            ShopItemViewModel bench = BuildingTests.ShopItem(_game, "bench");
            ShopWindow shop = bench.GetComponentInParent<ShopWindow>();
            GameStart.Tap(bench.BuyButton, bench.ItemSelected);
            BuyItemNotification popup = _game.PopupShown<BuyItemNotification>(5);
            Assert.True(popup.BuyButton.gameObject.activeInHierarchy);
            // The label passed as the message shows any text left over from the statue in the
            // reused popup.
            Assert.False(popup.BuyButtonText.gameObject.activeInHierarchy, popup.BuyButtonText.text);
            GameStart.Tap(popup, popup.Close);
            if (shop.gameObject.activeInHierarchy)
            {
                GameStart.Tap(shop, shop.OnCloseClicked);
            }
            Assert.Equal(coins, Balance.GetBalance(Currency.Default));
            Assert.Equal(0, Warehouse.Client("statue_gold"));
            Assert.Equal(0, Warehouse.Server("statue_gold"));
            AssertBalancesEqual();
        }

        [Fact]
        public void OnlyAnItemAboveThePlayersLevelShowsTheLevelLock()
        {
            // The lock checks below rely on the player being at level 3: the hedge's level is 3,
            // the fence's is 5.
            Assert.Equal(3, _game.Service<GalsaNia.Quatatia.User.Level.IUserLevelProvider>().Level.Level);
            // the hedge (level 3) can be bought: no lock; the fence beside it (level 5) shows its lock with its level
            ShopItemViewModel hedge = BuildingTests.ShopItem(_game, "hedge");
            ShopItemViewModel fence = BuildingTests.ShopItem(_game, "fence");
            Assert.False(hedge.LevelLock.LockedState.gameObject.activeInHierarchy, hedge.LevelLock.Level.text);
            // An unlocked item's level label is emptied, not only hidden.
            Assert.Equal(string.Empty, hedge.LevelLock.Level.text);
            Assert.True(fence.LevelLock.LockedState.gameObject.activeInHierarchy);
            Assert.Equal("5", fence.LevelLock.Level.text);
            ShopWindow shop = fence.GetComponentInParent<ShopWindow>();
            GameStart.Tap(shop, shop.OnCloseClicked);
        }

        [Fact]
        public void TwoBenchesSoldFromTheWarehouseCreditTheTotalItsPopupShows()
        {
            uint coins = Balance.GetBalance(Currency.Default);
            int benches = Warehouse.Client("bench");
            // A precondition: the sale below takes two benches.
            Assert.True(benches >= 2);

            // the warehouse window opens (no exception); the bench's view in its list, its sell popup: the pager's
            // increase button tapped once (two benches) shows their total, the sell button, the confirmation's "Yes"
            var thrown = new List<string>();
            // The callback collects exceptions whose trace passes through WarehouseWindow; it is
            // removed right after the window opens, so later exceptions from elsewhere are not
            // counted.
            Application.LogCallback log = (message, trace, type) =>
            {
                if (type == LogType.Exception && trace.Contains("WarehouseWindow"))
                {
                    thrown.Add(message);
                }
            };
            Application.logMessageReceived += log;
            WarehouseWindow window = _game.Window<WarehouseWindow>(() => GameStart.Tap(MenuButtons.Instance.WarehouseButton, MenuButtons.Instance.ShowWarehouse));
            Application.logMessageReceived -= log;
            Assert.Empty(thrown);
            // the bench's name typed into the search lists the benches alone; the search's clear button (shown) lists
            // all again; from the filter menu (its button), the animals' toggle lists no decoration, until it is off
            Func<string[]> listed = () => window.ListConfig.GetComponentsInChildren<WarehouseProductViewModel>().Where(v => v.Data != null).Select(v => v.Data.ProductId).ToArray();
            // The text is set directly, so the assert below expects the list to have been filtered
            // already. "ben" matches only the bench.
            window.SearchInput.text = "ben";
            Assert.Equal(new[] { "bench" }, listed());
            GameStart.Tap(window.ClearSearchTextButton, window.ClearSearchTextButton.onClick.Invoke);
            Assert.Equal("", window.SearchInput.text);
            Assert.Contains("tree_oak", listed());
            GameStart.Tap(window.FilterButton.transform, window.ToggleFilterWindow);
            Toggle animals = window.FilterMenu.GetComponentsInChildren<CategoryFilter>().Single(f => f.Category == ShopCategory.Animal).GetComponent<Toggle>();
            // Setting isOn raises the toggle's onValueChanged, so the list is refiltered before
            // the next line.
            animals.isOn = true;
            Assert.DoesNotContain("bench", listed());
            Assert.DoesNotContain("tree_oak", listed());
            Assert.True(window.FilterActiveIcon.gameObject.activeSelf);
            animals.isOn = false;
            Assert.Contains("bench", listed());
            WarehouseProductViewModel bench = window.ListConfig.GetComponentsInChildren<WarehouseProductViewModel>().Single(v => v.Data != null && v.Data.ProductId == "bench");
            GameStart.Tap(bench, bench.OnClick);
            SellProductNotification popup = _game.PopupShown<SellProductNotification>(5);
            // One bench sells for 20 coins.
            Assert.Equal("20", popup.TotalBuyPrice.PriceLabel.text);
            GameStart.Tap(popup.AmountPager.IncreaseButton, popup.AmountPager.Increase);
            Assert.Equal("2", popup.AmountPager.AmountLabel.text);
            // The total is read from the label: 2 × 20 = 40.
            uint total = uint.Parse(popup.TotalBuyPrice.PriceLabel.text);
            Assert.Equal(40u, total);
            GameStart.Tap(popup, popup.Sell);
            // the confirmation reads its texts from the localization table: the bench's name and the amount in its text
            var confirmation = (StandardNotificationData)_game.PopupShown<StandardNotification>(5).GetData();
            Assert.Equal((string)_game.Server.State.Loca["sell_item_confirmation_title"], confirmation.Title);
            // The $item placeholder stands for the amount and the name, e.g. "2 x " and the
            // bench's shown name.
            Assert.Equal(((string)_game.Server.State.Loca["sell_item_confirmation_text"]).Replace("$item", "2 x " + GameStart.Shown("product_bench_name")), confirmation.Content);
            TapPopupButton();
            // The balance does not change on confirming; the coins arrive only with their effect.
            Assert.Equal(coins, Balance.GetBalance(Currency.Default));
            // the coins are credited when their effect has flown to the balance
            _game.RunUntil(() => Balance.GetBalance(Currency.Default) == coins + total, 10);
            // Only the server's count is waited for, since the balance check above already covers
            // the client.
            Send(() => Warehouse.Server("bench") == benches - 2);

            Assert.Equal(benches - 2, Warehouse.Client("bench"));
            AssertBalancesEqual();
        }

        [Fact]
        public void APalmsBuyLimitIsExtendedForPremium()
        {
            var palm = (ProductShopInfo)_game.Service<IShopManager>().GetItem("tree_palm");
            int level = _game.Service<GalsaNia.Quatatia.User.Level.IUserLevelProvider>().Level.Level;
            // The palm is bought until the warehouse holds one and its buy count has reached the
            // limit. The || makes GetProduct run only once a palm is held.
            while (Warehouse.Client("tree_palm") == 0 || _game.Service<IProductManager>().GetWarehouse().GetProduct("tree_palm").BuyCount < palm.GetCurrentBuyLimit(level))
            {
                BuyFromShop("tree_palm");
            }
            // The limit before the extension.
            int limit = palm.GetCurrentBuyLimit(level);
            uint premium = Balance.GetBalance(Currency.Premium);

            ShopItemViewModel palmView = BuildingTests.ShopItem(_game, "tree_palm");
            // The extend button is tapped through the view's ItemSelected handler, and the
            // confirmation follows.
            GameStart.Tap(palmView.ExtendBuyLimitButton.transform, palmView.ItemSelected);
            TapPopupButton();
            // The int? cast yields null while the server has no extended_buy_count yet, so the
            // wait goes on instead of throwing.
            Send(() => (int?)((JArray)_game.Server.State.User["Warehouse"]).First(p => (string)p["product_id"] == "tree_palm")["extended_buy_count"] == 1);

            Assert.Equal(limit + 1, palm.GetCurrentBuyLimit(level));
            // The extension costs 10 premium.
            Assert.Equal(premium - 10, Balance.GetBalance(Currency.Premium));
            AssertBalancesEqual();
        }

        [Fact]
        public void PartsAreConvertedMilledAndCompleted()
        {
            ProductPartsWindow window = _game.Window<ProductPartsWindow>(() => GameStart.Tap(MenuButtons.Instance.PartsButton, MenuButtons.Instance.ShowTradeWindow));
            int fountains = Warehouse.Client("fountain");

            // the parts' views in the window's list (every rarity filter on); four of the five fountain parts make a
            // fountain
            _game.RunUntil(() => Parts(window).Any(), 5);
            // Sorted for a stable order to compare.
            Assert.Equal(new[] { "fountain_part", "palm_seed" }, Parts(window).Select(v => v.Part.ProductId).OrderBy(id => id));
            // both common: the common rarity's filter off lists none, on again both; the animals' category filter lists
            // none (the parts make decorations), All both again
            Toggle common = window.RarityFilters.Single(f => f.Rarity == ProductRarity.common).GetComponent<Toggle>();
            common.isOn = false;
            Assert.Empty(Parts(window));
            common.isOn = true;
            // Turning the filter back on brings back both parts.
            Assert.Equal(2, Parts(window).Count());
            Func<ShopCategory, Button> category = c => window.GetComponentsInChildren<CategoryFilter>().Single(f => f.Category == c).GetComponent<Button>();
            GameStart.Tap(category(ShopCategory.Animal), category(ShopCategory.Animal).onClick.Invoke);
            Assert.Empty(Parts(window));
            GameStart.Tap(category(ShopCategory.All), category(ShopCategory.All).onClick.Invoke);
            Assert.Equal(2, Parts(window).Count());
            // Five fountain parts held. Redeeming uses four for one fountain, which leaves one.
            Assert.Equal(5, Part(window, "fountain_part").Part.Count);
            GameStart.Tap(Part(window, "fountain_part"), Part(window, "fountain_part").OnClick);
            // PopupShown is asked twice and finds the same detail popup both times.
            GameStart.Tap(_game.PopupShown<ConvertibleDetailNotification>(5), _game.PopupShown<ConvertibleDetailNotification>(5).Redeem);
            TapPopupButton();
            // 5 − 4 = 1 part left.
            Assert.Equal(1, Warehouse.Client("fountain_part"));
            // the three parts missing need more dust (and premium) than the player has: the alert, nothing sent
            GameStart.Tap(Part(window, "fountain_part"), Part(window, "fountain_part").OnClick);
            GameStart.Tap(_game.PopupShown<ConvertibleDetailNotification>(5), _game.PopupShown<ConvertibleDetailNotification>(5).Redeem);
            // With one part held, the three missing ones must be paid for; the dust alert shows
            // and the popup's button only dismisses it.
            Assert.Equal(GameStart.Shown("purchase_error_balance_dust_title"), ((StandardNotificationData)_game.PopupShown<StandardNotification>(5).GetData()).Title);
            TapPopupButton();
            // This flushes the batch; the server counts show the refused redeem sent nothing.
            Send(() => true);
            Assert.Equal(1, Warehouse.Server("fountain_part"));
            Assert.Equal(fountains + 1, Warehouse.Server("fountain"));
            AssertBalancesEqual();
            // the palm seed milled into dust
            GameStart.Tap(Part(window, "palm_seed"), Part(window, "palm_seed").OnClick);
            GameStart.Tap(_game.PopupShown<ConvertibleDetailNotification>(5), _game.PopupShown<ConvertibleDetailNotification>(5).Mill);
            TapPopupButton();
            // The dust balance reads 40 after milling the seed.
            Assert.Equal(40u, Balance.GetBalance(Currency.Dust));
            // the missing three fountain parts completed with dust
            GameStart.Tap(Part(window, "fountain_part"), Part(window, "fountain_part").OnClick);
            GameStart.Tap(_game.PopupShown<ConvertibleDetailNotification>(5), _game.PopupShown<ConvertibleDetailNotification>(5).Redeem);
            // This time the three missing parts are paid with dust.
            TapPopupButton();
            Send(() => Warehouse.Server("fountain") == fountains + 2);

            Assert.Empty(Parts(window));
            Assert.Equal(fountains + 2, Warehouse.Client("fountain"));
            Assert.Equal(0, Warehouse.Client("fountain_part"));
            Assert.Equal(0, Warehouse.Server("fountain_part"));
            Assert.Equal(0, Warehouse.Server("palm_seed"));
            // The three parts cost 30 dust: 40 − 30 = 10.
            Assert.Equal(10u, Balance.GetBalance(Currency.Dust));
            AssertBalancesEqual();
        }

        /// <summary>The views of the parts the parts window lists.</summary>
        private static IEnumerable<UserPartViewModel> Parts(ProductPartsWindow window)
        {
            // Views whose Part is null are pooled ones and are left out.
            return window.PartsList.GetComponentsInChildren<UserPartViewModel>().Where(v => v.Part != null);
        }

        /// <summary>The view of a part in the parts window's list.</summary>
        private static UserPartViewModel Part(ProductPartsWindow window, string productId)
        {
            // Single throws if the part is listed twice or not at all.
            return Parts(window).Single(v => v.Part.ProductId == productId);
        }

        [Fact]
        public void DiamondsAreExchangedForCoinsInTheBank()
        {
            uint coins = Balance.GetBalance(Currency.Default);
            uint premium = Balance.GetBalance(Currency.Premium);

            BankWindow bank = _game.Window<BankWindow>(() => GameStart.Tap(BalanceWidget.Instance, BalanceWidget.Instance.ShowBankWindow));
            // no diamonds chosen: the exchange button cannot be tapped
            Assert.Equal("0", bank.DiamondValue.text);
            Assert.False(bank.ExchangeButton.interactable);
            // the pager's increase button, twice, then the exchange button
            GameStart.Tap(bank.AmountPager.IncreaseButton, bank.AmountPager.Increase);
            GameStart.Tap(bank.AmountPager.IncreaseButton, bank.AmountPager.Increase);
            // Two increases choose 2 diamonds, worth 200 coins, i.e. 100 coins a diamond here.
            Assert.Equal("200", bank.GoldValue.text);
            GameStart.Tap(bank.ExchangeButton, bank.OnExchangeButtonClicked);
            TapPopupButton();
            // The server's premium is waited for; the coins are checked on both sides after.
            Send(() => ServerBalance(Currency.Premium) == premium - 2);

            Assert.Equal(premium - 2, Balance.GetBalance(Currency.Premium));
            Assert.Equal(coins + 200, Balance.GetBalance(Currency.Default));
            AssertBalancesEqual();
        }

        [Fact]
        public void TheStarterOfferIsBoughtAndTheServerCallsGoOn()
        {
            uint coins = Balance.GetBalance(Currency.Default);
            uint premium = Balance.GetBalance(Currency.Premium);
            int benches = Warehouse.Client("bench");
            ISpecialOffersManager offers = _game.Service<ISpecialOffersManager>();
            // the weekend offer, run out before the start (the offers' button), and the deprecated autumn offer (the
            // offers' manager) were withdrawn as the game saw them: only the starter offer is left, on both sides
            Send(() => _game.Server.State.User["special_offers"].Select(o => (string)o["_id"]).SequenceEqual(new[] { "offer_starter" }));
            VOSpecialOffer offer = offers.GetActiveSpecialOffers().Single();
            Assert.Equal("offer_starter", offer.Id.Value);

            // the offers' button: a single offer shows in the popup's own view, its rewards listed; its buy button
            SpecialOffersButton offersButton = UnityEngine.Object.FindObjectOfType<SpecialOffersButton>();
            GameStart.Tap(offersButton, offersButton.ShowSpecialOffers);
            // With a single active offer the popup shows it in SingleOffer, not in a list.
            SpecialOfferViewModel view = _game.PopupShown<SpecialOffersNotification>(5).SingleOffer;
            Assert.Same(offer, view.Data);
            // Views whose Action is null are pooled ones.
            Assert.Equal(2, view.RewardsList.GetComponentsInChildren<ActionViewModel>().Count(a => a.Action != null));
            GameStart.Tap(view.PriceButton, view.OnBuyClicked);
            TapPopupButton();
            // The bought offer leaves the server's list.
            Send(() => ((JArray)_game.Server.State.User["special_offers"]).Count == 0);
            // a later call is sent and answered
            BuyFromShop("bench");
            // One bench from the shop, so the offer brought the other two.
            Send(() => Warehouse.Server("bench") == benches + 3);

            Assert.Empty(offers.GetActiveSpecialOffers());
            Assert.Equal(premium - 5, Balance.GetBalance(Currency.Premium));
            // 1000 coins from the offer, minus 50 for the bench. The offer itself cost 5 premium.
            Assert.Equal(coins + 1000 - 50, Balance.GetBalance(Currency.Default));
            Assert.Equal(benches + 3, Warehouse.Client("bench"));
            AssertBalancesEqual();
        }

        [Fact]
        public void ABankPackageBoughtThroughTheBillingStandInFailsAndGrantsNothing()
        {
            uint premium = Balance.GetBalance(Currency.Premium);
            BankWindow bank = _game.Window<BankWindow>(() => GameStart.Tap(BalanceWidget.Instance, BalanceWidget.Instance.ShowBankWindow));
            PremiumShopWindow shop = _game.Window<PremiumShopWindow>(() => GameStart.Tap(bank, bank.OnDiamondShopButtonClicked));
            PaymentModule payment = ModuleManager.GetModule<PaymentModule>();
            PaymentItemViewModel[] packages = shop.PaymentItemSwipeList.GetComponentsInChildren<PaymentItemViewModel>().Where(v => v.PaymentConfig != null).ToArray();
            // The packages are listed in this order.
            Assert.Equal(new[] { "premium_small", "premium_large" }, packages.Select(v => v.PaymentConfig.PackageId));
            // each view lists its diamonds first among its rewards
            Assert.Equal(packages.Select(v => v.PaymentConfig.Value.ToString()), packages.Select(v => v.ActionListConfig.GetComponentInChildren<ActionViewModel>().Amount.text));

            // the small package's buy button
            GameStart.Tap(packages[0], packages[0].Buy);
            // This flushes the batch. Afterwards no payment request may be pending and no premium
            // granted.
            Send(() => true);

            Assert.False(payment.RequestIsPending);
            Assert.Equal(premium, Balance.GetBalance(Currency.Premium));
            AssertBalancesEqual();

            // the limited package the player had unlocked shows with its time left in the HUD's package preview
            // until it runs out (20 seconds after the start): then it is gone, on both sides
            IPremiumPaymentManager unlocked = _game.Service<IPremiumPaymentManager>();
            Func<PaymentPackageViewModel[]> shown = () => UnityEngine.Object.FindObjectOfType<PaymentPackagePreviewWidget>().PackageList
                .GetComponentsInChildren<PaymentPackageViewModel>().Where(v => v.Package != null).ToArray();
            // The check is skipped when the package has already run out before this test runs.
            if (unlocked.UnlockedPackages.Any())
            {
                Assert.Equal("premium_package_starter", shown().Single().Package.PackageId);
            }
            // Waits up to 30 for the package's expiry on the client; the server's list is checked
            // next.
            _game.RunUntil(() => !unlocked.UnlockedPackages.Any(), 30);
            Send(() => !_game.Server.State.User["unlocked_payment_packages"].Any());
            Assert.Empty(shown());
        }

        [Fact]
        public void TwoVideosAreWatchedAndTheirPointsRedeemedForPremium()
        {
            uint premium = Balance.GetBalance(Currency.Premium);
            IAdsManager ads = _game.Service<IAdsManager>();
            // A precondition: the player starts with 7 video points.
            Assert.Equal(7, ads.AdInfos.VideoPoints);

            // the video pin opens the ads window
            Pin pin = null;
            // The pin is assigned inside the condition, so the loop ends holding it.
            _game.RunUntil(() => (pin = UnityEngine.Object.FindObjectsOfType<Pin>().FirstOrDefault(p => p.Config != null && p.PinType == "show_ad_pin")) != null, 10);
            // The pin's click handler is called with no event data.
            AdsOverviewWindow window = _game.Window<AdsOverviewWindow>(() => pin.OnPointerClick(null));
            GameStart.Tap(window.WatchButton, window.WatchVideo);
            // The watch button turns interactable again after the first video.
            _game.RunUntil(() => window.WatchButton.interactable, 10);
            GameStart.Tap(window.WatchButton, window.WatchVideo);
            // One point per video: 7 + 2 = 9.
            Send(() => (int)_game.Server.State.User["video_ad_points"] == 9);
            Assert.Equal(9, ads.AdInfos.VideoPoints);
            // The server logs each of the two videos.
            Assert.Equal(2, ((JArray)_game.Server.State.User["video_ads"]).Count);
            GameStart.Tap(window.RedeemButton, window.RedeemWatches);
            Send(() => (int)_game.Server.State.User["video_ad_points"] == 0);

            Assert.Equal(0, ads.AdInfos.VideoPoints);
            // Redeeming the 9 points empties them and grants 3 premium.
            Assert.Equal(premium + 3, Balance.GetBalance(Currency.Premium));
            AssertBalancesEqual();
        }

        /// <summary>The warehouse's product counts, the client's and the server's.</summary>
        private class WarehouseCounts
        {
            /// <summary>
            /// Reads the counts live on each call, so one instance can be held across purchases.
            /// </summary>
            private readonly GameStart _game;

            public WarehouseCounts(GameStart game)
            {
                _game = game;
            }

            public int Client(string productId)
            {
                IUserProduct product = _game.Service<IProductManager>().GetWarehouse().GetProduct(productId, null, false);
                // A product not held at all counts as 0.
                return product == null ? 0 : product.Count;
            }

            public int Server(string productId)
            {
                // A product the server has no entry for counts as 0.
                JToken product = ((JArray)_game.Server.State.User["Warehouse"]).FirstOrDefault(p => (string)p["product_id"] == productId);
                return product == null ? 0 : (int)product["count"];
            }
        }
    }
}
