using System;
using System.IO;
using System.Linq;
using System.Reflection;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Animals.Needs;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.TicketOffice;
using GalsaNia.Quatatia.Modules.Visitors.Desires;
using GalsaNia.Quatatia.Modules.LoginReward;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using Quatatia.Tests.Park;
using UnityEngine;
using Xunit;

namespace Quatatia.Tests.Start
{
    /// <summary>
    /// The program's start as the README runs it: the game-server stand-in on the port the shipped config names,
    /// the host's scene (Bootstrap wakes), then the player loop in real time. The game logs in, loads its park,
    /// brings every service up, and runs the park: visitors walk, the lions' needs come due (the rabbit's come in an
    /// hour), the ticket office takes what the park earned while the player was away, and the simulation goes back
    /// to the server. The loading screen stands with its start button until the player taps it.
    /// </summary>
    [Collection("Engine loop")]
    public class StartTests : IClassFixture<GameStartAtStartButton>
    {
        /// <summary>
        /// Typed as the base class: the tests use only what GameStart offers, whichever fixture
        /// built it.
        /// </summary>
        private readonly GameStart _game;

        /// <summary>
        /// xUnit builds the fixture once for the class, so both facts share one started game and
        /// its one login.
        /// </summary>
        public StartTests(GameStartAtStartButton game)
        {
            _game = game;
        }

        [Fact]
        public void TheGameStartsAndRunsItsPark()
        {
            var state = _game.Server.State;
            Instance park = _game.Park;
            // Only visitors whose agent already has a controller with an AAC count, because their
            // position is read from AAC.transform; without it there is nothing to read.
            Func<GameEntity[]> visitors = () => park.EntityManager.GetEntities().Where(e => e.HasModule<VisitorDesireModule>() && e.GetModule<AgentModule>().Controller != null && e.GetModule<AgentModule>().Controller.AAC != null).ToArray();

            // Wait for at least one such visitor; with none, the snapshot below is empty and "one
            // of them walks on" could never come true.
            _game.RunUntil(() => visitors().Length > 0);
            // Positions are taken once here; a visitor counts as walked when it has left this
            // point by more than one unit.
            var walked = visitors().ToDictionary(v => v, v => v.GetModule<AgentModule>().Controller.AAC.transform.position);
            var animals = park.EntityManager.GetEntities().Where(e => e.HasModule<AnimalDataProvider>()).ToArray();
            // Names of the animals whose food need is active, by template name, read anew on each
            // call.
            Func<string[]> hungry = () => animals.Where(a => a.GetModule<AnimalDataProvider>().Data.ActiveNeeds[NeedType.Food]).Select(a => a.GetModule<ITemplateNameProviderModule>().TemplateName).ToArray();
            // the player was away ten minutes: the first simulation reaches the server; a visitor may stand
            // watching an enclosure for a while: one of them walks on
            _game.RunUntil(() => hungry().Length > 0 && (long)state.Park["last_sim_update"] > state.Clock() - 300
                && walked.Any(v => !v.Key.Disposed && Vector3.Distance(v.Value, v.Key.GetModule<AgentModule>().Controller.AAC.transform.position) > 1));

            Assert.Equal(5, animals.Length);
            // Only the two lions; the rabbit's needs do not come due within this run.
            Assert.Equal(new[] { "lion", "lion" }, hungry());
            var office = _game.Service<ITicketOfficeManager>().TicketOffice.GetModule<BuildingDataProvider>();
            Assert.True(office.Data.TicketOfficeInfo.Money > 0);
            // The earnings also reached the server's copy of the park, so the simulation was sent
            // back, not only run locally.
            Assert.True((double)state.Park["buildings"][0]["ticket_office_info"]["money"] > 0);
        }

        [Fact]
        public void TheStartButtonHidesTheLoadingScreenAndItsHeldPopupsShow()
        {
            // The scene's own popup manager, the one Bootstrap brought up.
            var popups = UnityEngine.Object.FindObjectOfType<PopupManager>();
            // the login reward's and the reward calendar's popups come while the loading screen stands: held
            _game.RunUntil(() => popups.HasNext());
            // The popups are queued (HasNext), yet none is active: the loading screen still stands
            // and holds them.
            Assert.True(_game.LoadingScreen.gameObject.activeInHierarchy);
            Assert.Null(popups.GetActiveNotification());

            _game.TapStart();

            Assert.True(_game.LoadingScreenHidden);
            Assert.False(_game.LoadingScreen.gameObject.activeInHierarchy);
            // Once the screen is hidden, the first held popup shows, and it is the login reward's.
            Assert.IsType<LoginRewardNotification>(popups.GetActiveNotification());
            Assert.True(((Component)popups.GetActiveNotification()).gameObject.activeInHierarchy);
        }
    }

    /// <summary>The start up to the loading screen's start button, not tapped.</summary>
    public class GameStartAtStartButton : GameStart
    {
        /// <summary>
        /// False leaves the start button untapped, so the second fact can tap it itself.
        /// </summary>
        public GameStartAtStartButton() : base(false)
        {
        }
    }
}
