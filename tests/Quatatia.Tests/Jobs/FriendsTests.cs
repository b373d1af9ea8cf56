using System;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Animals.Needs.Care;
using GalsaNia.Quatatia.Modules.Friends;
using GalsaNia.Quatatia.Modules.Friends.Scripts;
using GalsaNia.Quatatia.Modules.Interaction;
using GalsaNia.Quatatia.Modules.Minigames;
using GalsaNia.Quatatia.Modules.Minigames.Balloon;
using GalsaNia.Quatatia.Modules.News;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Pins.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json.Linq;
using Quatatia.Tests.Start;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Quatatia.Tests.Jobs
{
    /// <summary>
    /// Job 12 from the start: friends (a visit with its friend job, an invite).
    /// </summary>
    [Collection("Engine loop")]
    public class FriendsTests : IClassFixture<GameStart>
    {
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

        [Fact]
        public void TheFriendsJobIsDoneInTheirParkAndThePlayerGoesHome()
        {
            var friends = _game.Service<IFriendsManager>();
            var instances = _game.Service<IInstanceManager>();
            _game.RunUntil(() => friends.Friends.Any());
            var friend = friends.Friends.First(f => f.State == FriendState.Accepted);
            var balance = _game.Service<IBalanceProvider>();
            long xp = (long)_game.Server.State.User["current_xp"];

            // the friends window's visit button
            friends.Visits.VisitFriend(friend);
            _game.RunUntil(() => instances.Current != instances.Main && friends.Visits.GetVisitingFriend().ActiveMinigame != null);
            var visit = friends.Visits.GetVisitingFriend();

            // the player plays the friend's minigame: taps the crows or animals, gives the children their balloons
            _game.RunUntil(() =>
            {
                foreach (GameEntity target in instances.Current.EntityManager.GetEntities()
                    .Where(e => e.GetModules<IEntityClickedModule>().Any(m => m.GetType().Namespace.Contains("Minigames"))).ToArray())
                {
                    target.GetModule<EntityInteractionModule>().Interact(InteractionType.Click);
                }
                foreach (VisitorBalloonModule child in instances.Current.EntityManager.GetEntities().Select(e => e.GetModule<VisitorBalloonModule>())
                    .Where(m => m != null && !m.BalloonReceived).ToArray())
                {
                    child.HandleDrop(null);
                }
                return visit.JobDone;
            });
            _game.RunUntil(() => MyEntry(friend.InviteId)["job_done_date"] != null && (int?)MyEntry(friend.InviteId)["collected_points"] == 0);

            // the star received: the popup's button takes the player home (Ada is the only friend to help)
            var star = _game.PopupShown<MinigameFinishedNotification>();
            star.ButtonGroup.GetComponentsInChildren<Button>().Last().OnPointerClick(new PointerEventData(EventSystem.current));
            _game.RunUntil(() => instances.Current == instances.Main);
            // home again, the friends window is back; the player closes it
            Navigator navigator = UnityEngine.Object.FindObjectOfType<Navigator>();
            _game.RunUntil(() => navigator.CurrentNavigate != null && navigator.CurrentNavigate.ScreenType == typeof(FriendsWindow));
            navigator.CurrentNavigate.WindowInstance.OnCloseClicked();
            _game.RunUntil(() => navigator.CurrentNavigate == null || navigator.CurrentNavigate.ScreenType != typeof(FriendsWindow));

            Assert.Equal(1, _game.Server.State.Balance("friend_point"));
            Assert.Equal(1u, balance.GetBalance(Currency.Friend_point));
            Assert.True((long)_game.Server.State.User["current_xp"] > xp);
            Assert.True(friend.Relation.HelpedFriend(friend.Id));
        }

        [Fact]
        public void AnInviteWithoutANameSendsNothing()
        {
            string relations = _game.Server.State.Friends["relations"].ToString();
            _game.Service<IFriendsManager>().Invites.OpenFriendInvite();
            var invite = _game.PopupShown<FriendInviteNotification>();

            invite.InputField.text = string.Empty;
            invite.InviteUserFriend();
            _game.RunFor(2);

            Assert.Same(invite, UnityEngine.Object.FindObjectOfType<PopupManager>().GetActiveNotification());
            Assert.Equal(relations, _game.Server.State.Friends["relations"].ToString());
        }
    }
}
