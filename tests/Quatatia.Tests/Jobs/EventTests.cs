using System;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Modules.Booster;
using GalsaNia.Quatatia.Modules.Decoration;
using GalsaNia.Quatatia.Modules.Events;
using GalsaNia.Quatatia.Modules.Events.Scripts;
using GalsaNia.Quatatia.Modules.Friends.Scripts;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.LoginReward;
using GalsaNia.Quatatia.Modules.Minigames;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.RewardCalendar;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.SpecialOffers;
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json.Linq;
using Quatatia.Tests.Start;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Quatatia.Tests.Jobs
{
    /// <summary>
    /// Job 11, events, from the start: the first simulation begins the summer event and the cashback event (their
    /// windows open); from the event button the event's window and its shop, shells bought with premium, a reward
    /// bought with shells; the shell lamp charged and its shells collected; the cashback paid back as it ends.
    /// </summary>
    [Collection("Engine loop")]
    public class EventTests : IClassFixture<GameStart>
    {
        private readonly GameStart _game;

        public EventTests(GameStart game)
        {
            _game = game;
        }

        [Fact]
        public void AnEventRunsItsShopItsDecorationAndItsCashback()
        {
            var state = _game.Server.State;
            var balance = _game.Service<IBalanceProvider>();
            var navigator = UnityEngine.Object.FindObjectOfType<Navigator>();
            var summer = (DecoEvent)BeginEvents(_game).GetEventTemplate("event_summer");
            // Both the summer and the cashback event are running on the server.
            Assert.Equal(2, _game.Server.State.User["Events"].Count());
            Assert.NotNull(navigator.GetComponentInChildren<CashbackEventWindow>());
            TapAwayStartPopups(_game);
            int premium = (int)balance.GetBalance(Currency.Premium);

            // the event button opens the event's window, from there its shop: shells for premium
            GameStart.Tap(EventButton.Instance, EventButton.Instance.ShowEventInfo);
            DecoEventWindow decoWindow = Open<DecoEventWindow>(_game, navigator);
            GameStart.Tap(decoWindow, decoWindow.ShowCurrencyShop);
            // Exactly one view in the list holds a shop item; Single fails on none or several.
            var shells = Open<EventShopWindow>(_game, navigator).EventShopItemSwipeList.GetComponentsInChildren<EventShopItemViewModel>().Single(v => v.EventShopItem != null);
            Assert.Equal(summer.EventShopItems[0], shells.EventShopItem);
            // its view shows the shells it gives
            Assert.Equal("10", shells.ActionListConfig.GetComponentInChildren<ActionViewModel>().Amount.text);
            GameStart.Tap(shells, shells.Buy);
            TapPopup(_game);
            // Ten shells bought for two premium.
            Assert.Equal(10u, balance.GetBalance(Currency.Event));
            Assert.Equal(premium - 2, (int)balance.GetBalance(Currency.Premium));

            // a reward for shells
            GameStart.Tap(EventButton.Instance, EventButton.Instance.ShowEventInfo);
            EventRewardViewModel coins = Card(Open<DecoEventWindow>(_game, navigator), summer.Rewards[0]);
            GameStart.Tap(coins.PriceButton, coins.OnClick);
            // The reward cost five of the ten shells bought.
            Assert.Equal(5u, balance.GetBalance(Currency.Event));
            Assert.Equal(1u, _game.Service<IEventManager>().EventShop.First(r => r.RewardId == "event_summer_coins").BuyAmount);

            // the shell lamp is charged from its context menu (and the confirmation), and drops its shells later
            GameEntity lamp = _game.Park.EntityManager.GetEntities().First(e => e.HasModule<EventDecoModule>());
            var drop = lamp.GetModule<DecorationDataProvider>().Data;
            _game.TapContextMenu(lamp, "icon_fast_forward");
            TapPopup(_game);
            Assert.NotNull(drop.EventCurrencyDropTime);
            // The lamp drops its shells only once the drop time has passed.
            _game.RunUntil(() => drop.EventCurrencyDropTime.isPast());
            _game.TapContextMenu(lamp, summer.CurrencyIcon);
            // the shells fly to the event button, then they are the player's
            Assert.Equal(5u, balance.GetBalance(Currency.Event));
            _game.RunUntil(() => balance.GetBalance(Currency.Event) == 15);

            // the cashback event ends (the game resumed: the next simulation comes soon) and pays back half the premium spent
            var cashback = _game.Service<IEventManager>().GetEventTemplate("event_cashback");
            // The remove date must pass before the resume below, or the end is not paid out.
            _game.RunUntil(() => cashback.RemoveDate.isPast(), 40);
            var bootstrap = UnityEngine.Object.FindObjectOfType<Bootstrap>();
            // A pause followed by a resume makes the next simulation come soon, which ends the
            // cashback event. The resume only has that effect after a pause.
            bootstrap.SendMessage("OnApplicationPause", true);
            bootstrap.SendMessage("OnApplicationPause", false);
            Assert.Equal("Cashback-Aktion beendet", TapPopup(_game).TitleLabel.text);
            // The cashback pays back half the premium spent: two were spent on shells, one comes
            // back, so two minus one.
            Assert.Equal(premium - 1, (int)balance.GetBalance(Currency.Premium));
            Assert.Equal(new[] { "event_summer" }, _game.Service<IEventManager>().CurrentEvents.Select(e => e.EventId));

            // the server has done the same
            _game.RunUntil(() => state.User["Events"].Count() == 1 && state.Balance("event") == 15);
            Assert.Equal(premium - 1, state.Balance("premium"));
            Assert.Equal(1, (int)state.User["event_shop"].First(r => (string)r["reward_id"] == "event_summer_coins")["buy_amount"]);
            Assert.NotNull(state.Park["decoration"].First(d => (string)d["decoration_id"] == "shell_lamp")["event_currency_drop_time"]);
        }

        [Fact]
        public void TooFewShellsLeaveTheRewardsButtonOffAndBuyNothing()
        {
            var state = _game.Server.State;
            var balance = _game.Service<IBalanceProvider>();
            var navigator = UnityEngine.Object.FindObjectOfType<Navigator>();
            var summer = (DecoEvent)BeginEvents(_game).GetEventTemplate("event_summer");
            TapAwayStartPopups(_game);
            uint shells = balance.GetBalance(Currency.Event);
            int serverShells = state.Balance("event");

            // the lion statue costs 40 shells, more than the player has: its card's buy button cannot be tapped
            GameStart.Tap(EventButton.Instance, EventButton.Instance.ShowEventInfo);
            EventRewardViewModel statue = Card(Open<DecoEventWindow>(_game, navigator), summer.Rewards[1]);
            // Precondition for the check: the first test leaves fifteen shells, still below the
            // price.
            Assert.True(shells < 40);
            Assert.Equal("40", statue.PriceText.text);
            Assert.True(statue.PriceButton.gameObject.activeInHierarchy);
            Assert.False(statue.PriceButton.IsInteractable());

            // Gives any purchase a tick to reach the balances and the server before they are
            // compared unchanged.
            _game.RunFor(1);
            Assert.Equal(shells, balance.GetBalance(Currency.Event));
            Assert.Equal(serverShells, state.Balance("event"));
            Assert.Equal(0, (int)state.User["event_shop"].First(r => (string)r["reward_id"] == "event_summer_statue")["buy_amount"]);
            Assert.Null(_game.Service<IProductManager>().GetWarehouse().GetProduct("statue_lion"));
        }

        /// <summary>The first simulation has begun the summer event, here and on the server.</summary>
        private static IEventManager BeginEvents(GameStart game)
        {
            var events = game.Service<IEventManager>();
            // CurrentEvents is checked first because the lookup below depends on it. The server's
            // copy is awaited too, so server-side checks see the event.
            game.RunUntil(() => events.CurrentEvents != null && events.GetUserEvent("event_summer") != null
                && game.Server.State.User["Events"].Any(e => (string)e["event_id"] == "event_summer"));
            return events;
        }

        internal static T Open<T>(GameStart game, Navigator navigator) where T : MonoBehaviour
        {
            // Both the navigation and the window's component must be present; the screen type
            // alone may come before the window exists.
            game.RunUntil(() => navigator.CurrentNavigate != null && navigator.CurrentNavigate.ScreenType == typeof(T) && navigator.GetComponentInChildren<T>() != null);
            return navigator.GetComponentInChildren<T>();
        }

        /// <summary>A reward's card in the event window's list.</summary>
        private static EventRewardViewModel Card(DecoEventWindow window, VOEventRewardTemplate reward)
        {
            // One card per reward; Single fails on duplicates.
            return window.RewardListConfig.GetComponentsInChildren<EventRewardViewModel>().Single(c => c.Reward == reward);
        }

        /// <summary>The popups the start shows (the reward calendar, the login reward) are tapped away, once.</summary>
        private static void TapAwayStartPopups(GameStart game)
        {
            // The fixture is shared by this class's tests, so a later test may find the login
            // reward already collected; the popup is only awaited while the server still lists
            // reward ids.
            if (game.Server.State.User["login_reward"]["ids"].Type != JTokenType.Null)
            {
                LoginRewardNotification loginReward = WaitForPopup<LoginRewardNotification>(game);
                GameStart.Tap(loginReward, loginReward.Close);
                game.RunUntil(() => game.Server.State.User["login_reward"]["ids"].Type == JTokenType.Null);
            }
        }

        /// <summary>Waits for the popup of the type given, tapping away those shown before it, and gives it.</summary>
        internal static T WaitForPopup<T>(GameStart game) where T : class, INotification
        {
            var popups = UnityEngine.Object.FindObjectOfType<PopupManager>();
            game.RunUntil(() =>
            {
                INotification active = popups.GetActiveNotification();
                // Each poll closes at most the one popup in front; the wait goes on until the
                // wanted type is at the front.
                if (active != null && !(active is T))
                {
                    active.Close();
                }
                // No tick passes between this check and the return below, so the popup returned is
                // the one found here.
                return active is T;
            });
            return (T)popups.GetActiveNotification();
        }

        /// <summary>Taps the popup that shows (its first button) and gives it.</summary>
        internal static StandardNotification TapPopup(GameStart game)
        {
            var popups = UnityEngine.Object.FindObjectOfType<PopupManager>();
            var popup = WaitForPopup<StandardNotification>(game);
            // The first button in the group is the one tapped.
            popup.ButtonGroup.GetComponentInChildren<Button>().OnPointerClick(new PointerEventData(EventSystem.current));
            // Waits until the popup is gone, so a following wait cannot hand back this same popup.
            game.RunUntil(() => popups.GetActiveNotification() != popup);
            return popup;
        }

    }
}

namespace Quatatia.Tests.Jobs
{
    /// <summary>
    /// Job 14, rewards, from the start: once the loading screen is gone the login reward and the reward calendar's
    /// day (the first simulation advances it) show their rewards, each collected once; a booster bought from its view
    /// in the booster window (the boosted items of another shown), opened, two of its cards revealed (the second with
    /// a key) and redeemed into the warehouse; a friend's park
    /// visited from the friends window and its minigame played, which fills the star popup's friends-helped bar: the
    /// friend booster claimed, opened, redeemed.
    /// </summary>
    [Collection("Engine loop")]
    public class RewardTests : IClassFixture<GameStart>
    {
        private readonly GameStart _game;

        public RewardTests(GameStart game)
        {
            _game = game;
        }

        [Fact]
        public void TheLoginCalendarBoosterAndMinigameRewardThePlayer()
        {
            var state = _game.Server.State;
            var balance = _game.Service<IBalanceProvider>();
            var warehouse = _game.Service<IProductManager>().GetWarehouse();
            var navigator = UnityEngine.Object.FindObjectOfType<Navigator>();

            // the login reward: 100 coins, which its list shows
            var loginReward = EventTests.WaitForPopup<LoginRewardNotification>(_game);
            // The view lists the notification's rewards in their order.
            Assert.Equal(((LoginRewardNotificationData)loginReward.GetData()).Rewards, Rewards(loginReward.ActionListConfig).Select(v => (IAction)v.Action));
            Assert.Equal(new[] { "100" }, Rewards(loginReward.ActionListConfig).Select(v => v.Amount.text));
            uint coins = balance.GetBalance(Currency.Default);
            GameStart.Tap(loginReward, loginReward.Close);
            Assert.Equal(coins + 100, balance.GetBalance(Currency.Default));
            var popups = UnityEngine.Object.FindObjectOfType<PopupManager>();
            // The calendar popup is awaited only after the login popup has gone.
            _game.RunUntil(() => popups.GetActiveNotification() != loginReward);

            // the first simulation advances the calendar to its third day: its redeem button collects a flower bed,
            // then hides
            var calendar = EventTests.WaitForPopup<RewardCalendarNotification>(_game);
            int flowerBeds = warehouse.GetProductCount("flower_bed");
            Assert.Equal(3, _game.Service<IRewardCalendarManager>().CalendarData.LoginDays);
            // its list shows the month's rewards, the last day first, the third day's the one to collect
            var month = _game.Service<IRewardCalendarManager>().GetCurrentMonth().Rewards;
            var days = calendar.RewardList.GetComponentsInChildren<RewardCalendarActionViewModel>();
            // The list shows the month in reverse, last day first.
            Assert.Equal(month.Reverse(), days.Select(v => v.Reward.Action));
            // Zero-based, so the third day.
            Assert.Equal(month.ElementAt(2), days.Single(v => v.IsActiveDay).Reward.Action);
            GameStart.Tap(calendar.RedeemButton, calendar.CollectReward);
            Assert.False(calendar.RedeemButton.gameObject.activeSelf);
            Assert.Equal(flowerBeds + 1, warehouse.GetProductCount("flower_bed"));
            Assert.False(_game.Service<IRewardCalendarManager>().CalendarData.RewardCollectible);

            // the booster window lists the boosters for sale; the premium one's boosted items (its view's info) show
            // in their popup
            GameStart.Tap(MenuButtons.Instance, MenuButtons.Instance.ShowBooster);
            var boosters = EventTests.Open<BoosterWindow>(_game, navigator).BoosterList.GetComponentsInChildren<BoosterViewModel>();
            // The boosters are listed in this order.
            Assert.Equal(new[] { "booster_deco", "booster_premium" }, boosters.Select(b => (string)b.Booster.Id));
            var premium = boosters.Single(b => (string)b.Booster.Id == "booster_premium");
            Assert.True(premium.BoostedInfo.activeSelf);
            GameStart.Tap(premium.BoostedInfo.transform, premium.OnOpenBoostedItems);
            var boosted = _game.PopupShown<BoostedItemsNotification>(5);
            Assert.Equal(new[] { "statue_lion" }, boosted.ListConfig.GetComponentsInChildren<ProductViewModel>().Select(v => (string)v.Template.Id));
            boosted.ButtonGroup.GetComponentInChildren<Button>().OnPointerClick(new PointerEventData(EventSystem.current));
            _game.RunUntil(() => popups.GetActiveNotification() != (INotification)boosted, 5);
            // the deco booster bought from its view (its buy button), opened, a free card and a card for a key
            // revealed, redeemed
            var deco = boosters.Single(b => (string)b.Booster.Id == "booster_deco");
            // The buy button must be shown and enabled before it is tapped.
            Assert.True(deco.ButtonBuy.gameObject.activeSelf && deco.ButtonBuy.interactable);
            GameStart.Tap(deco.ButtonBuy, deco.OnBuyClicked);
            EventTests.TapPopup(_game);
            // Two cards: the first free, the second opened with a key.
            var decoBooster = PlayBooster(navigator, 2, out int[] decoCounts);
            // Two keys were bought and one opened the second card, leaving one.
            Assert.Equal(1, warehouse.GetProductCount("product_booster_key"));

            // Ada's park visited from her star in the friends window's list (the new player's name typed first), its
            // minigame played, whichever the park holds: the friend helped
            var minigame = FriendsTests.VisitAndPlay(_game, "Ada").ActiveMinigame;
            // Without at least one job, done equal to total would hold trivially at zero.
            Assert.True(minigame.TotalJobs > 0);
            Assert.Equal(minigame.TotalJobs, minigame.JobsDone);
            // the star popup: its friends-helped bar is full, its button claims the friend booster for the friend point
            // (the popup closes), which is opened and its free card redeemed
            var star = _game.PopupShown<MinigameFinishedNotification>();
            var friendBooster = star.GetComponentInChildren<FriendBoosterViewModel>();
            Assert.Equal(friendBooster.FriendsHelpedBar.MaxAmount, friendBooster.FriendsHelpedBar.CurrentAmount);
            GameStart.Tap(friendBooster.ClaimBoosterButton, friendBooster.OnClaimBooster);
            var friend = PlayBooster(navigator, 1, out int[] friendCounts);
            // Claiming the friend booster spends the only friend point.
            Assert.Equal(0u, balance.GetBalance(Currency.Friend_point));

            // the booster game closed, the star popup is back, its bar empty: its button takes the player home
            _game.RunUntil(() => popups.GetActiveNotification() == star);
            // The friends-helped bar was emptied by the claim, so the button is off.
            Assert.False(star.GetComponentInChildren<FriendBoosterViewModel>().ClaimBoosterButton.interactable);
            // The last button of the group takes the player home.
            star.ButtonGroup.GetComponentsInChildren<Button>().Last().OnPointerClick(new PointerEventData(EventSystem.current));
            _game.RunUntil(() => _game.Service<IInstanceManager>().Current == _game.Park);

            // the server has done the same: the calendar's and the login reward's gifts given once, the boosters' cards
            // in the warehouse (a key used), the boosters gone, the friend point spent
            _game.RunUntil(() => !state.User["Boosters"].Any() && !(bool)state.User["calendar"]["reward_collectible"]
                && state.User["login_reward"]["ids"].Type == JTokenType.Null && state.Balance("friend_point") == 0);
            Assert.Equal(3, (int)state.User["calendar"]["login_days"]);
            Assert.Equal(flowerBeds + 1, ServerCount("flower_bed"));
            // Distinct, since boosters may repeat a product and the calendar's flower bed may be
            // among them.
            foreach (var item in decoBooster.Items.Concat(friend.Items).Select(i => i.ProductId.Value).Append("flower_bed").Distinct())
            {
                Assert.Equal(warehouse.GetProductCount(item), ServerCount(item));
                // each counts towards its placement XP, once placed, on both sides (WarehouseManager.AddProduct)
                Assert.Equal(warehouse.GetProducts().Where(p => p.ProductId == item).Sum(p => p.XpCount), (int?)state.User["Warehouse"].FirstOrDefault(p => (string)p["product_id"] == item)?["xp_count"] ?? 0);
            }
            Assert.Equal(1, ServerCount("product_booster_key"));
            // the key used (one of the two bought) counts as bought no more, alike on both sides
            Assert.Equal(new[] { 1, 1 }, new[] { warehouse.GetBuyCount("product_booster_key"), (int)state.User["Warehouse"].Single(p => (string)p["product_id"] == "product_booster_key")["buy_count"] });
            Assert.Equal(balance.GetBalance(Currency.Default), (uint)state.Balance("default"));
        }

        /// <summary>The booster game's window, shown: the chest opened, the first cards (the server's answer
        /// awaited) revealed (past the free ones for a key), then redeemed into the warehouse; the window closes.
        /// The booster, and the warehouse counts of its revealed cards before.</summary>
        private VOBooster PlayBooster(Navigator navigator, int cards, out int[] counts)
        {
            var warehouse = _game.Service<IProductManager>().GetWarehouse();
            VOBooster booster = null;
            // Subscribed before the chest opens so the validation message cannot be missed. The
            // token is disposed once the booster is captured.
            var token = _game.Service<IMessageBus>().Subscribe<OpenBoosterValidatedMessage>(m => booster = (VOBooster)m.Booster);
            // the window shows the chest, its cards hidden; the player opens it
            var chest = EventTests.Open<BoosterGameWindow>(_game, navigator);
            // The chest shows first while the card list stays hidden until it is opened.
            _game.RunUntil(() => chest.ChestView.gameObject.activeSelf && !chest.ItemList.gameObject.activeSelf);
            // beside the chest no overview of cards (the booster's before) nor key count shows
            Assert.Empty(chest.OverviewList.GetComponentsInChildren<BoosterItemViewModel>().Where(v => v.gameObject.activeInHierarchy).Select(v => v.name));
            Assert.False(chest.KeysAmount.gameObject.activeInHierarchy, chest.KeysAmount.text);
            GameStart.Tap(chest.ChestView, chest.OpenChest);
            // the cards fly out; once the server has answered the opening, they wait for the player's taps
            _game.RunUntil(() => booster != null && chest.ItemOverview.gameObject.activeSelf);
            token.Dispose();
            // One card per product id, first occurrence kept, so each revealed card raises a
            // distinct warehouse count by exactly one (checked below). For example, items A, A, B
            // with two cards reveal the first A and B.
            var revealed = booster.Items.GroupBy(i => i.ProductId.Value).Select(g => g.First()).Take(cards).ToList();
            // Counts taken before redeeming, to check each rises by one.
            counts = revealed.Select(i => warehouse.GetProductCount(i.ProductId)).ToArray();
            foreach (var item in revealed)
            {
                var card = chest.ItemList.GetComponentsInChildren<BoosterItemViewModel>().Single(c => c.Item == item);
                GameStart.Tap(card.Button, card.OnClick);
                // a key flies to a card past the free ones, then it turns
                _game.RunUntil(() => item.Opened);
            }
            GameStart.Tap(chest.ButtonRedeem, chest.RedeemItems);
            // After redeeming, no screen or another screen may be current.
            _game.RunUntil(() => navigator.CurrentNavigate == null || navigator.CurrentNavigate.ScreenType != typeof(BoosterGameWindow));
            // Only the revealed cards count as opened, in the order revealed.
            Assert.Equal(revealed.Select(i => i.ProductId.Value), booster.Items.Where(i => i.Opened).Select(i => i.ProductId.Value));
            Assert.Equal(counts.Select(c => c + 1), revealed.Select(i => warehouse.GetProductCount(i.ProductId)));
            return booster;
        }

        /// <summary>The reward views a list shows.</summary>
        private static ActionViewModel[] Rewards(ListConfig list)
        {
            // Views without an action are excluded, so only rewards are compared.
            return list.GetComponentsInChildren<ActionViewModel>().Where(v => v.Action != null).ToArray();
        }

        private int ServerCount(string productId)
        {
            var product = _game.Server.State.User["Warehouse"].FirstOrDefault(p => (string)p["product_id"] == productId);
            // A product missing on the server counts as zero.
            return product == null ? 0 : (int)product["count"];
        }

    }
}
