using System;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Error;
using GalsaNia.Quatatia.Modules.Popularity;
using GalsaNia.Quatatia.Modules.Visitors.Desires;
using GalsaNia.Quatatia.Park;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Quatatia.Tests.Start
{
    /// <summary>
    /// Job 1's error path, from the start: the game server cannot be reached while the park runs. The client's calls
    /// fail, and the game shows its error popup with the fault; once the server is back, the popup's button (Restart)
    /// logs in again, the park is loaded anew (the visitors its popularity brings walking in it) and its simulation
    /// reaches the server. Then again from a friend's park that the server's absence kept from loading.
    /// </summary>
    [Collection("Engine loop")]
    public class ConnectionTests : IClassFixture<GameStart>
    {
        private readonly GameStart _game;

        public ConnectionTests(GameStart game)
        {
            _game = game;
        }

        [Fact]
        public void TheServerGoneTheErrorPopupShowsAndItsButtonLogsInAgainOnceItIsBack()
        {
            // Recorded before the stop, so the later wait only passes on a simulation update sent
            // after the re-login.
            long simulated = (long)_game.Server.State.Park["last_sim_update"];
            _game.Server.Stop();
            // The 90 s leave time for the client's calls to fail before the popup shows.
            ErrorNotification popup = _game.PopupShown<ErrorNotification>(90);
            Assert.EndsWith("Cannot connect to destination host", popup.Content.text);

            // The server restarts before the tap, so the re-login can reach it.
            _game.Server.Start(GameServer.Program.DefaultPort);
            popup.ButtonGroup.GetComponentInChildren<Button>().OnPointerClick(new PointerEventData(EventSystem.current));
            _game.RunUntil(() => (long)_game.Server.State.Park["last_sim_update"] > simulated, 60);
            Assert.NotNull(_game.Service<IInstanceManager>().Main);
            int level = _game.Service<IPopularityManager>().PopularityLevel.CurrentLevel;
            Assert.True(level > 10);
            // Visitors are entities with a desire module; only those at Y of 20 or more are
            // counted.
            Func<GameEntity[]> visitors = () => _game.Park.EntityManager.GetEntities().Where(e => e.HasModule<VisitorDesireModule>() && e.Spatial.Y >= 20).ToArray();
            _game.RunUntil(() => visitors().Length >= level, 30);
            // The cells are snapshotted here, so the wait below needs a visitor that is not
            // disposed to have moved to another cell.
            var cells = visitors().ToDictionary(v => v, v => v.Spatial.Cell);
            _game.RunUntil(() => cells.Any(v => !v.Key.Disposed && v.Key.Spatial.Cell != v.Value), 30);

            // the server gone as the player goes into Ada's park (her star tapped in the friends window): its load fails;
            // the restart from there ends the switch left half done: the loading screen hides (as after the first
            // restart: the start button was tapped at the start) and the park's simulation reaches the server
            _game.RunUntil(() => !_game.LoadingScreen.gameObject.activeSelf, 30);
            // The star is tapped before the stop, so the friend's park load is the call that
            // fails.
            Quatatia.Tests.Jobs.FriendsTests.TapStar(_game, "Ada");
            _game.Server.Stop();
            popup = _game.PopupShown<ErrorNotification>(90);
            _game.Server.Start(GameServer.Program.DefaultPort);
            // Read after the restart, so only an update sent from the friend's-park restart
            // counts.
            simulated = (long)_game.Server.State.Park["last_sim_update"];
            popup.ButtonGroup.GetComponentInChildren<Button>().OnPointerClick(new PointerEventData(EventSystem.current));
            _game.RunUntil(() => !_game.LoadingScreen.gameObject.activeSelf && (long)_game.Server.State.Park["last_sim_update"] > simulated, 60);
            // After this restart the current instance is the player's own park, not the friend's.
            Assert.Same(_game.Park, _game.Service<IInstanceManager>().Current);
        }
    }
}
