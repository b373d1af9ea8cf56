using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Friends;
using GalsaNia.Quatatia.Modules.Friends.FriendGifts;
using GalsaNia.Quatatia.Modules.Friends.Scripts;
using GalsaNia.Quatatia.Modules.Interaction;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Minigames;
using GalsaNia.Quatatia.Modules.Minigames.Balloon;
using GalsaNia.Quatatia.Modules.Minigames.CatchAnimals;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.PathNetwork;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Modules.TicketOffice;
using GalsaNia.Quatatia.Modules.Visitors.Desires;
using GalsaNia.Quatatia.Modules.Friends.FriendVisitors;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User.Level;
using Newtonsoft.Json.Linq;
using Quatatia.Tests.Start;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Quatatia.Tests.Jobs
{
    /// <summary>
    /// Job 12 from the start: friends. The friends window asks the new player for a name; from its list Bo's invite
    /// is accepted, Ada's messages read and a closed slot bought; Ada's gift (handed over with the first simulation)
    /// is taken from her pin in the park; her park is visited from her figure's menu and left by its bar's leave
    /// button, visited again from the list, its minigame played, the player goes on to Bo's park by the star popup, plays
    /// there and goes home by his, and the park goes on (its kiosk still connected); Bo's help arrives with the next simulation. An invite by user
    /// name from an open slot, withdrawn: its slot locked, the user neither suggested nor invited again.
    /// </summary>
    [Collection("Engine loop")]
    public class FriendsTests : IClassFixture<GameStart>
    {
        /// <summary>
        /// One game is shared by both tests of the class and outlives each of them, so state one
        /// test leaves (the name set, slots bought, friends accepted) is what the other starts
        /// with; the helpers check such state rather than assume it.
        /// </summary>
        private readonly GameStart _game;

        public FriendsTests(GameStart game)
        {
            _game = game;
        }

        private JObject MyEntry(string inviteId)
        {
            var relation = _game.Server.State.Friends["relations"].First(r => (string)r["_id"] == inviteId);
            return relation["Friends"].OfType<JObject>().First(e => (string)e["user_id"] == _game.Server.State.UserId);
        }

        private int ServerCount(string productId)
        {
            var product = _game.Server.State.User["Warehouse"].FirstOrDefault(p => (string)p["product_id"] == productId);
            return product == null ? 0 : (int)product["count"];
        }

        private static void Tap(Component control)
        {
            control.GetComponentInChildren<Button>().OnPointerClick(new PointerEventData(EventSystem.current));
        }

        /// <summary>The standard popup of the title (a loca key), once it shows (tapping away the popups before it).</summary>
        private static StandardNotification Popup(GameStart game, string title)
        {
            PopupManager popups = UnityEngine.Object.FindObjectOfType<PopupManager>();
            game.RunUntil(() =>
            {
                INotification active = popups.GetActiveNotification();
                // Titles are loca keys, compared as shown; every other notification on top is
                // closed tick by tick until the one asked for is the active one.
                if (active is StandardNotification && ((StandardNotificationData)active.GetData()).Title == GameStart.Shown(title))
                {
                    return true;
                }
                if (active != null)
                {
                    active.Close();
                }
                return false;
            });
            return (StandardNotification)popups.GetActiveNotification();
        }

        /// <summary>The pin of the type over the park, once it shows (the popups before it tapped away: the start's
        /// rewards, the news ...).</summary>
        private Pin Pin(string type)
        {
            PopupManager popups = UnityEngine.Object.FindObjectOfType<PopupManager>();
            // Only pins active in the hierarchy count, so a pooled or hidden pin of the same type
            // is never returned.
            Func<Pin> pin = () => UnityEngine.Object.FindObjectsOfType<Pin>().FirstOrDefault(p => p.gameObject.activeInHierarchy && p.PinType == type);
            _game.RunUntil(() =>
            {
                // Any popup in front is closed each tick, because the start's rewards and the news
                // come in an order the test does not fix.
                if (popups.GetActiveNotification() != null)
                {
                    popups.GetActiveNotification().Close();
                }
                return pin() != null;
            });
            return pin();
        }

        /// <summary>The HUD's friends button: the friends window, its list filled. A new player is asked for a name
        /// first: a free one is typed and sent.</summary>
        private static FriendsWindow OpenFriends(GameStart game)
        {
            // Read before the tap: a player whose name is not yet validated gets the name popup
            // instead of the list, and that has to be answered first.
            bool validated = game.Service<ISettingsManager>().Settings.UsernameValidated;
            GameStart.Tap(MenuButtons.Instance, MenuButtons.Instance.ShowFriends);
            if (!validated)
            {
                var name = game.PopupShown<ChangeUserNameNotification>();
                name.Input.text = "Keeper Lou";
                GameStart.Tap(name.Button, name.ChangeUserName);
                Tap(Popup(game, "popup_name_changed_successful_title").ButtonGroup);
            }
            Navigator navigator = UnityEngine.Object.FindObjectOfType<Navigator>();
            // The window counts as open only once its list holds at least one occupied slot; until
            // then Slot finds no friend by name and Single throws.
            game.RunUntil(() => navigator.CurrentNavigate != null && navigator.CurrentNavigate.ScreenType == typeof(FriendsWindow)
                && Slots((FriendsWindow)navigator.CurrentNavigate.WindowInstance).Any(v => v.FriendSlot.Friend != null));
            return (FriendsWindow)navigator.CurrentNavigate.WindowInstance;
        }

        /// <summary>The item views of the window's list, its current page and the next (a swipe away).</summary>
        private static FriendViewModel[] Slots(FriendsWindow window)
        {
            // Views not yet bound to a slot are skipped, so the result may be shorter than the
            // page while the list fills.
            return window.SwipeListConfig.GetComponentsInChildren<FriendViewModel>().Where(v => v.FriendSlot != null).ToArray();
        }

        private static FriendViewModel Slot(FriendsWindow window, string name)
        {
            // Single: a name missing from both pages, or shown twice, fails here.
            return Slots(window).Single(v => v.FriendSlot.Friend != null && v.FriendSlot.Friend.Name == name);
        }

        /// <summary>The friend's star tapped in the friends window's list (OpenFriends): the visit of the friend's park
        /// starts.</summary>
        internal static void TapStar(GameStart game, string friend)
        {
            FriendStarViewModel star = Slot(OpenFriends(game), friend).OccupiedState.HelpInfo;
            GameStart.Tap(star, star.OnClick);
        }

        /// <summary>The visit of the friend, once in the friend's park with its minigame started.</summary>
        private static IFriendsUiSubject InPark(GameStart game, string friend)
        {
            IInstanceManager instances = game.Service<IInstanceManager>();
            var visits = game.Service<IFriendsManager>().Visits;
            // All three must hold at once: another park than home is current, the friend visited
            // is the one named, and its minigame has started; Play needs ActiveMinigame set.
            game.RunUntil(() => instances.Current != instances.Main && visits.GetVisitingFriend() != null && visits.GetVisitingFriend().Friend.Name == friend
                && visits.GetVisitingFriend().ActiveMinigame != null);
            return visits.GetVisitingFriend();
        }

        /// <summary>
        /// The friend's park visited from the friend's star (TapStar), and its minigame played (Play). The visit.
        /// </summary>
        internal static IFriendsUiSubject VisitAndPlay(GameStart game, string friend, bool findNext = false)
        {
            TapStar(game, friend);
            return Play(game, InPark(game, friend), findNext);
        }

        /// <summary>
        /// The minigame of the friend's park visited played, whichever the park holds: the crows tapped, the net dragged
        /// over the animals, a balloon dragged onto each child, until the friend is helped; first, if findNext, the
        /// minigame bar's find-next button brings one of those to find to the view's centre. The visit.
        /// </summary>
        private static IFriendsUiSubject Play(GameStart game, IFriendsUiSubject visit, bool findNext)
        {
            IInstanceManager instances = game.Service<IInstanceManager>();
            if (findNext)
            {
                // Targets are the entities of any of the three minigames; half a unit is added on
                // x and z to each cell's world position, the point the find-next view is checked
                // against.
                Func<Vector3[]> toFind = () => instances.Current.EntityManager.GetEntities()
                    .Where(e => e.GetModules<IEntityClickedModule>().Any(m => m.GetType().Namespace.Contains("Minigames")) || e.HasModule<AnimalCatchModule>() || e.HasModule<VisitorBalloonModule>())
                    .Select(e => e.Spatial.Cell.ToWorldPos() + new Vector3(0.5f, 0f, 0.5f)).ToArray();
                game.RunUntil(() => toFind().Any(), 5);
                Vector3[] cells = toFind();
                MinigameUI bar = UnityEngine.Object.FindObjectsOfType<MinigameUI>().Single();
                GameStart.Tap(bar, bar.OnFindNext);
                game.RunFor(1);
                Vector2 centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
                // Within one screen pixel of the screen's centre, so the button must have centred
                // the camera exactly on one of the targets found before the tap.
                Assert.Contains(cells, c => Vector2.Distance(WorldGUIUtils.WorldToScreenPoint(c), centre) < 1);
            }
            Func<Func<GameEntity, bool>, GameObject[]> shown = which => instances.Current.EntityManager.GetEntities().Where(which)
                .Select(e => ((MeshRenderModule)e.Renderer).PrefabInstance).Where(o => o != null).ToArray();
            // At most 100 rounds, so a minigame that never reports the job done fails instead of
            // running forever.
            for (int round = 0; !visit.JobDone; round++)
            {
                Assert.True(round < 100, "the minigame is not done");
                foreach (GameEntity target in instances.Current.EntityManager.GetEntities()
                    .Where(e => e.GetModules<IEntityClickedModule>().Any(m => m.GetType().Namespace.Contains("Minigames"))).ToArray())
                {
                    game.TapPark(target);
                }
                GameObject[] animals = shown(e => e.HasModule<AnimalCatchModule>());
                if (animals.Length > 0)
                {
                    // the net catches the animals it is dragged over (they leave the park; one may stand before
                    // another), and its moves throw nothing
                    Assert.Empty(Drag(game, UnityEngine.Object.FindObjectOfType<AnimalCatcher>(), animals));
                    // A caught animal's object is destroyed and so compares equal to null in
                    // Unity; at least two must be caught, or all of them if fewer than two were
                    // shown (one animal shown: one caught).
                    Assert.True(animals.Count(animal => animal == null) >= Math.Min(2, animals.Length), "the net caught too few");
                }
                // Only children still without a balloon get one; a balloon dragged to a served
                // child would be wasted.
                foreach (GameObject child in shown(e => e.HasModule<VisitorBalloonModule>() && !e.GetModule<VisitorBalloonModule>().BalloonReceived))
                {
                    Drag(game, UnityEngine.Object.FindObjectOfType<BalloonProvider>(), child);
                }
                // The game runs a little between rounds so removals and the job-done state can
                // catch up before the next round looks again.
                game.RunFor(0.3);
            }
            return visit;
        }

        /// <summary>A drag from the source (its DragObject: the net, a balloon) over the objects in the park, one after
        /// the other where each is seen then, lifted over the last. The exceptions logged meanwhile.</summary>
        private static List<string> Drag(GameStart game, Component source, params GameObject[] over)
        {
            var exceptions = new List<string>();
            Application.LogCallback log = (message, trace, type) =>
            {
                if (type == LogType.Exception)
                {
                    exceptions.Add(message + " " + trace);
                }
            };
            Application.logMessageReceived += log;
            // pointerDrag is set to the source so the begin, move and end drag events all reach
            // the net or balloon provider, as with a real finger.
            PointerEventData finger = new PointerEventData(EventSystem.current) { pointerDrag = source.gameObject };
            ExecuteEvents.Execute(finger.pointerDrag, finger, ExecuteEvents.beginDragHandler);
            // Objects destroyed meanwhile (animals already caught) are skipped, so the drag only
            // goes where something is still standing.
            foreach (GameObject target in over.Where(o => o != null))
            {
                GameStart.DragTo(finger, target.transform.position);
                game.RunFor(0.1);
            }
            ExecuteEvents.Execute(finger.pointerDrag, finger, ExecuteEvents.endDragHandler);
            game.RunFor(0.1);
            // Unhooked before returning so later drags and tests do not collect into this list.
            Application.logMessageReceived -= log;
            return exceptions;
        }

        private void Close(FriendsWindow window)
        {
            Navigator navigator = UnityEngine.Object.FindObjectOfType<Navigator>();
            GameStart.Tap(window, window.OnCloseClicked);
            _game.RunUntil(() => navigator.CurrentNavigate == null || navigator.CurrentNavigate.ScreenType != typeof(FriendsWindow));
        }

        [Fact]
        public void FriendsAreMetInTheirWindowAndParkTheirGiftTakenAndTheirHelpReceived()
        {
            var friends = _game.Service<IFriendsManager>();
            var instances = _game.Service<IInstanceManager>();
            var balance = _game.Service<IBalanceProvider>();
            var level = _game.Service<IUserLevelProvider>();
            var warehouse = _game.Service<IProductManager>().GetWarehouse();
            var state = _game.Server.State;
            PopupManager popups = UnityEngine.Object.FindObjectOfType<PopupManager>();
            Navigator navigator = UnityEngine.Object.FindObjectOfType<Navigator>();
            _game.RunUntil(() => friends.Friends.Any());
            var ada = friends.Friends.Single(f => f.Name == "Ada");
            var bo = friends.Friends.Single(f => f.Name == "Bo");
            // Taken before anything is played, so the check after the visits shows XP was gained.
            long xp = level.Level.Xp;

            // the friends window (the new player's name asked for first): Bo's invite accepted from his slot, Ada's
            // messages read from hers, a slot more bought from the closed one on the list's next page
            FriendsWindow window = OpenFriends(_game);
            Assert.True(_game.Service<ISettingsManager>().Settings.UsernameValidated);
            Assert.Equal("Keeper Lou", (string)state.User["login"]);
            Assert.Equal(FriendState.FriendInvited, Slot(window, "Bo").FriendSlot.Friend.State);
            GameStart.Tap(Slot(window, "Bo").InviteState.AcceptInviteButton.transform, Slot(window, "Bo").InviteState.OnClick);
            _game.RunUntil(() => friends.Friends.Any(f => f.Name == "Bo" && f.State == FriendState.Accepted));
            // After the accept both entries of the relation hold state 3; an invite the player
            // sent shows as state 2 (see the other test).
            Assert.All(state.Friends["relations"].First(r => (string)r["_id"] == bo.InviteId)["Friends"], e => Assert.Equal(3, (int)e["State"]));
            GameStart.Tap(Slot(window, "Ada").OccupiedState, Slot(window, "Ada").OccupiedState.MessagesClicked);
            _game.RunUntil(() => state.Friends["messages"][ada.InviteId].All(m => m["read"] != null));
            Assert.Equal(ada.Id, window.Details.Friend.Id);
            // her messages show in the friend's details
            Func<string[]> shown = () => window.Details.Messages.MessagesList.GetComponentsInChildren<FriendMessageViewModel>().Select(m => m.Text.text).ToArray();
            _game.RunUntil(() => shown().Any(), 5);
            Assert.Equal(state.Friends["messages"][ada.InviteId].Select(m => (string)m["Message"]), shown());
            uint premium = balance.GetBalance(Currency.Premium);
            FriendViewModel closed = Slots(window).First(v => v.FriendSlot.State == FriendSlotState.Closed);
            GameStart.Tap(closed.LockedState, closed.OnClick);
            Tap(Popup(_game, "friend_window_extend_popup_title").ButtonGroup);
            // One slot more: from 10 to 11, locally at once and on the server once it answers, for
            // 5 diamonds.
            Assert.Equal(11, friends.FriendsInfo.MaxFriendSlots);
            _game.RunUntil(() => (int)state.User["max_friends"] == 11);
            Assert.Equal(premium - 5, balance.GetBalance(Currency.Premium));
            Close(window);

            // Ada's figure walks the park with her gift's pin over it (a flower bed, added to the warehouse as it was
            // handed over with the first simulation): its popup shows it, the player takes it (counted once)
            Pin gift = Pin("friend_gift_pin");
            int beds = warehouse.GetProductCount("flower_bed");
            gift.OnPointerClick(null);
            var gifts = _game.PopupShown<FriendGiftsReceivedNotification>();
            var card = gifts.GiftListConfig.GetComponentsInChildren<FriendGiftViewModel>().Single(v => v.Gift != null);
            Assert.Equal(new[] { "flower_bed", "Ada" }, new string[] { card.Gift.Product.Id, card.Name.text });
            Tap(gifts.ButtonGroup);
            _game.RunUntil(() => popups.GetActiveNotification() != gifts);
            // The count does not change on taking: the bed was put in the warehouse when the first
            // simulation handed the gift over, so taking it must not add it a second time.
            Assert.Equal(beds, warehouse.GetProductCount("flower_bed"));
            Assert.NotNull(state.Friends["gifts"][0]["received"]);
            _game.RunUntil(() => ServerCount("flower_bed") == beds);

            // Ada's park visited from her figure's menu (the figure tapped by the finger) and left by its bar's leave
            // button: the bar shows there (her bubble with the minigame's text, her zoo's title) and the home park's
            // buttons hide; home again they show and the bar with its title hides, nothing counted
            Type ui = typeof(MenuButtons).Assembly.GetType("FriendVisitUi");
            Component visitUi = UnityEngine.Object.FindObjectOfType(ui) as Component;
            GameObject bar = ((GameObject[])ui.GetField("FriendParkUi").GetValue(visitUi)).Single();
            GameObject bubble = (GameObject)ui.GetField("FriendBubble").GetValue(visitUi);
            Text title = (Text)ui.GetField("ZooTitle").GetValue(visitUi);
            Assert.False(bar.activeInHierarchy || bubble.activeInHierarchy || title.gameObject.activeInHierarchy);
            // The menu item is picked by its prefix "2_hearts"; the figure is the one whose
            // visitor data names Ada.
            _game.TapContextMenu(instances.Main.EntityManager.GetEntities().Single(e => e.HasModule<FriendVisitorDataProvider>() && e.GetModule<FriendVisitorDataProvider>().Data.Friend.Id == ada.Id), i => i.StartsWith("2_hearts"));
            Transform leave = bar.transform.Find("LeaveButton");
            _game.RunUntil(() => instances.Current != instances.Main && leave.gameObject.activeInHierarchy);
            Assert.False(MenuButtons.Instance.WarehouseButton.gameObject.activeInHierarchy);
            Assert.True(bubble.activeInHierarchy && title.gameObject.activeInHierarchy);
            Assert.Equal(GameStart.Shown("friend_text_minigame_" + friends.Visits.GetVisitingFriend().ActiveMinigame.Type.ToString().ToLower()), bubble.GetComponentInChildren<Text>().text);
            GameStart.Tap(leave, () => ui.GetMethod("Leave").Invoke(visitUi, null));
            _game.RunUntil(() => instances.Current == instances.Main && MenuButtons.Instance.WarehouseButton.gameObject.activeInHierarchy);
            Assert.False(bar.activeInHierarchy || title.gameObject.activeInHierarchy, title.text);
            // Leaving before the minigame is done leaves no job date on the server and no friend
            // point.
            Assert.Null(MyEntry(ada.InviteId)["job_done_date"]);
            Assert.Equal(0u, balance.GetBalance(Currency.Friend_point));

            // Ada's park visited again from her star in the list, its minigame played (first its find-next button)
            VisitAndPlay(_game, "Ada", true);
            // Done and nothing collected yet: the star is only shown, its points come with the
            // balance checked below.
            _game.RunUntil(() => MyEntry(ada.InviteId)["job_done_date"] != null && (int?)MyEntry(ada.InviteId)["collected_points"] == 0);

            // the star received: the popup's first button takes the player on to the next friend, Bo, whose park loads
            // and his minigame is played; his star popup, the last friend's, has the one button that takes the player home
            var star = _game.PopupShown<MinigameFinishedNotification>();
            // The first of the popup's buttons goes on to the next friend; Bo's popup below must
            // have a single button, since no friend follows him.
            star.ButtonGroup.GetComponentsInChildren<Button>().First().OnPointerClick(new PointerEventData(EventSystem.current));
            Play(_game, InPark(_game, "Bo"), false);
            _game.RunUntil(() => MyEntry(bo.InviteId)["job_done_date"] != null && (int?)MyEntry(bo.InviteId)["collected_points"] == 0);
            star = _game.PopupShown<MinigameFinishedNotification>();
            star.ButtonGroup.GetComponentsInChildren<Button>().Single().OnPointerClick(new PointerEventData(EventSystem.current));
            _game.RunUntil(() => instances.Current == instances.Main);
            // home again, the friends window is back; the player closes it
            _game.RunUntil(() => navigator.CurrentNavigate != null && navigator.CurrentNavigate.ScreenType == typeof(FriendsWindow));
            Close((FriendsWindow)navigator.CurrentNavigate.WindowInstance);
            Assert.True(friends.Friends.Single(f => f.Name == "Ada").Relation.HelpedFriend(ada.Id));
            // Two minigames done, Ada's and Bo's: the friend points go from 0 to 2.
            Assert.Equal(2u, balance.GetBalance(Currency.Friend_point));
            Assert.True(level.Level.Xp > xp);
            // the ticket office's queue spot is the park's again, where no visitor comes but to queue: on no cell a
            // visitor strolls to (y 16 and on, StrollBehaviour) or walks on from once he has paid (38,18, EnterParkJob).
            // One taking it in passing (VisitorActionBehaviour) would dequeue the visitor waiting first, who then waits
            // for good on an empty queue and throws
            PathManager paths = instances.Main.PathManager;
            IActionSpot queue = _game.Service<ITicketOfficeManager>().TicketOffice.GetModule<WorldActionSpotProviderModule>().ActionSpots.OfType<QueuedActionSpot>().Single();
            Assert.Contains(queue, paths.GetActionSpotsInNavRect(paths.GetNavRectContainingCell(queue.Cell)));
            // No nav rect from y 16 on, nor the one holding cell 38,18, may offer the queue spot;
            // a visitor taking it in passing there would dequeue the first in line, who then waits
            // on an empty queue.
            Assert.DoesNotContain(queue, paths.GetNavRects().Where(r => r.Position.y >= 16 || r.Area.Contains(Cell.GetCell(38, 18))).SelectMany(paths.GetActionSpotsInNavRect));

            // the park goes on: a visitor walks on, and the animals' behaviours (the rabbits' to their lair's spot) throw
            // nothing
            var exceptions = new List<string>();
            Application.LogCallback log = (message, trace, type) =>
            {
                // Only exceptions whose trace runs through agent rendering or animal play count;
                // others from the park are not this test's concern.
                if (type == LogType.Exception && (trace.Contains("AgentRenderComponent") || trace.Contains("AnimalPlayBehaviour")))
                {
                    exceptions.Add(message);
                }
            };
            Application.logMessageReceived += log;
            Func<GameEntity[]> visitors = () => instances.Main.EntityManager.GetEntities().Where(e => e.HasModule<VisitorDesireModule>()
                && e.GetModule<AgentModule>().Controller != null && e.GetModule<AgentModule>().Controller.AAC != null).ToArray();
            // Positions of the visitors with a controller are taken now; one of them has to move
            // more than one unit, disposed visitors not counted.
            var walked = visitors().ToDictionary(v => v, v => v.GetModule<AgentModule>().Controller.AAC.transform.position);
            _game.RunUntil(() => walked.Any(v => !v.Key.Disposed && Vector3.Distance(v.Value, v.Key.GetModule<AgentModule>().Controller.AAC.transform.position) > 1));

            // Bo, a friend now, had helped in the player's park: the next simulation hands its friend point over, once
            // (meanwhile the park runs on, home again, and its visitors and animals throw nothing)
            _game.RunUntil(() => balance.GetBalance(Currency.Friend_point) == 3, 70);
            Application.logMessageReceived -= log;
            Assert.Empty(exceptions);
            Tap(Popup(_game, "friends_helped_popup_title").ButtonGroup);
            // On the server too the balance is 3 and Bo's entry has no points left to receive, so
            // the point is handed over once.
            _game.RunUntil(() => state.Balance("friend_point") == 3 && (int)MyEntry(bo.InviteId)["received_points"] == 0);

            // the home kiosk, which no visit moved, is still connected to the entrance on both sides
            GameEntity kiosk = instances.Main.EntityManager.GetEntities().Single(e => e.HasModule<BuildingDataProvider>() && e.GetModule<BuildingDataProvider>().Data.building_id == "store_kiosk");
            Assert.True(kiosk.GetModule<BuildingDataProvider>().Data.ConnectedToEntrance);
            Assert.True((bool)state.Park["buildings"].Single(b => (string)b["building_id"] == "store_kiosk")["connected_to_entrance"]);

            // both sides count the same XP, coins and diamonds
            _game.RunUntil(() => (long)state.User["current_xp"] == level.Level.Xp && state.Balance("default") == balance.GetBalance(Currency.Default)
                && state.Balance("premium") == balance.GetBalance(Currency.Premium), 20);
        }

        [Fact]
        public void AnInviteTypedAsAUserNameReachesThatPlayerAndOneWithoutANameSendsNothing()
        {
            var relations = (JArray)_game.Server.State.Friends["relations"];
            string cleo = (string)_game.Server.State.Friends["users"].First(u => (string)u["login"] == "Cleo")["_id"];
            IFriendsManager friends = _game.Service<IFriendsManager>();

            // an open slot of the friends window's list: the invite popup, which suggests her; nothing typed, nothing
            // is sent
            FriendsWindow window = OpenFriends(_game);
            GameStart.Tap(Slots(window).First(v => v.FriendSlot.State == FriendSlotState.Open).EmptyState.transform, Slots(window).First(v => v.FriendSlot.State == FriendSlotState.Open).OnClick);
            var invite = _game.PopupShown<FriendInviteNotification>();
            Func<FriendInviteNotification, bool> suggested = popup => popup.SwipeListConfig.GetComponentsInChildren<FriendSuggestionViewModel>()
                .Any(v => v.FriendSuggestion != null && v.FriendSuggestion.Name == "Cleo");
            _game.RunUntil(() => suggested(invite), 5);
            // Nothing typed: after two seconds the same popup is still the active one and no
            // relation names her.
            invite.InputField.text = string.Empty;
            GameStart.Tap(invite, invite.InviteUserFriend);
            _game.RunFor(2);
            Assert.Same(invite, UnityEngine.Object.FindObjectOfType<PopupManager>().GetActiveNotification());
            Assert.DoesNotContain(relations, r => r["Friends"].Any(e => (string)e["user_id"] == cleo));

            // her user name typed, the invite reaches her and she is listed as invited by the player
            invite.InputField.text = "Cleo";
            GameStart.Tap(invite, invite.InviteUserFriend);
            _game.RunUntil(() => friends.Friends.Any(f => f.Name == "Cleo" && f.State == FriendState.UserInvited));
            var relation = relations.Single(r => r["Friends"].Any(e => (string)e["user_id"] == cleo));
            // State 2 on her entry: invited by the player, not yet accepting.
            Assert.Equal(2, (int)relation["Friends"].Single(e => (string)e["user_id"] == cleo)["State"]);

            // the invite withdrawn from her slot (its delete button): the slot stays, locked as deleted (for a day)
            _game.RunUntil(() => Slots(window).Any(v => v.FriendSlot.Friend != null && v.FriendSlot.Friend.Name == "Cleo"), 5);
            FriendSlotInviteState invited = Slot(window, "Cleo").InviteState;
            Assert.True(invited.DeleteInviteButton.activeSelf);
            GameStart.Tap(invited.DeleteInviteButton.transform, invited.DeleteFriendInvite);
            _game.RunUntil(() => Slots(window).Any(v => v.FriendSlot.State == FriendSlotState.Deleted && v.FriendSlot.Friend.Name == "Cleo"), 5);
            Assert.Equal(FriendState.Deleted, friends.Friends.Single(f => f.Name == "Cleo").State);
            // A withdrawn invite keeps its relation, marked by a number in Deleted rather than
            // removed.
            Assert.Equal(JTokenType.Integer, relation["Deleted"].Type);

            // she is no longer suggested, and her user name typed is refused (deleted): no other invite reaches her
            GameStart.Tap(Slots(window).First(v => v.FriendSlot.State == FriendSlotState.Open).EmptyState.transform, Slots(window).First(v => v.FriendSlot.State == FriendSlotState.Open).OnClick);
            invite = _game.PopupShown<FriendInviteNotification>();
            // The popup's suggestions are waited on until the list reports none found, so the
            // check that she is not suggested does not run on a list still loading.
            _game.RunUntil(() => invite.SuggestionsInfo.text == GameStart.Shown("popup_no_friend_suggestions_found_content"), 5);
            Assert.False(suggested(invite));
            invite.InputField.text = "Cleo";
            GameStart.Tap(invite, invite.InviteUserFriend);
            Assert.Equal(GameStart.Shown("friend_invite_state_deleted"), ((StandardNotificationData)Popup(_game, "friend_invite_title").GetData()).Content);
            // Still just the one relation with her, the deleted one; the refused invite added
            // none.
            Assert.Single(relations, r => r["Friends"].Any(e => (string)e["user_id"] == cleo));
            Assert.Equal(FriendState.Deleted, friends.Friends.Single(f => f.Name == "Cleo").State);
        }
    }
}
