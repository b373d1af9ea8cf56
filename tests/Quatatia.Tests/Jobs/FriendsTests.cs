using System;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Animals.Needs.Care;
using GalsaNia.Quatatia.Modules.Friends;
using GalsaNia.Quatatia.Modules.Interaction;
using GalsaNia.Quatatia.Modules.Minigames.Balloon;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Pins.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json.Linq;
using Quatatia.Tests.Start;
using UnityEngine;
using Xunit;

namespace Quatatia.Tests.Jobs
{
    /// <summary>
    /// Jobs 12 and 16 from the start: friends (a visit with its friend job, invites, messages) and notifications
    /// (the backend's news, pins).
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

            // the visit bar's button home (FriendVisitUi is the scene's, internal to the game)
            var bar = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().First(b => b.GetType().Name == "FriendVisitUi");
            bar.GetType().GetMethod("Leave").Invoke(bar, null);
            _game.RunUntil(() => instances.Current == instances.Main);

            Assert.Equal(1, _game.Server.State.Balance("friend_point"));
            Assert.Equal(1u, balance.GetBalance(Currency.Friend_point));
            Assert.True((long)_game.Server.State.User["current_xp"] > xp);
            Assert.True(friend.Relation.HelpedFriend(friend.Id));
        }

        [Fact]
        public void TheLionsCarePinIsTappedAndOpensTheirCare()
        {
            // the lions need care from the start: a pin stands over their enclosure
            Func<Pin> carePin = () => UnityEngine.Object.FindObjectsOfType<Pin>().FirstOrDefault(p => p.gameObject.activeInHierarchy && p.PinType == "enclosure_needcare_pin");
            _game.RunUntil(() => carePin() != null);
            var lions = _game.Park.EntityManager.GetEntities().Single(e => e.GetModule<ITemplateNameProviderModule>() != null
                && e.GetModule<ITemplateNameProviderModule>().TemplateName == "enclosure_savanna");
            var clicked = new System.Collections.Generic.List<string>();
            ToggleCareUIMessage care = null;
            _game.Service<IMessageBus>().Subscribe<PinClickedMessage>(m => clicked.Add(m.PinType));
            _game.Service<IMessageBus>().Subscribe<ToggleCareUIMessage>(m => care = m);

            carePin().OnPointerClick(null);
            _game.RunFor(0.5);

            Assert.Equal(new[] { "enclosure_needcare_pin" }, clicked);
            Assert.True(care.Show);
            Assert.Same(lions, care.Enclosure.Owner);
        }
    }
}
