using GalsaNia.Quatatia.Modules.Error;
using GalsaNia.Quatatia.Park;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Quatatia.Tests.Start
{
    /// <summary>
    /// Job 1's error path, from the start: the game server cannot be reached while the park runs. The client's calls
    /// fail, and the game shows its error popup with the fault; once the server is back, the popup's button (Restart)
    /// logs in again, the park is loaded anew and its simulation reaches the server.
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
            long simulated = (long)_game.Server.State.Park["last_sim_update"];
            _game.Server.Stop();
            ErrorNotification popup = _game.PopupShown<ErrorNotification>(90);
            Assert.EndsWith("Cannot connect to destination host", popup.Content.text);

            _game.Server.Start(GameServer.Program.DefaultPort);
            popup.ButtonGroup.GetComponentInChildren<Button>().OnPointerClick(new PointerEventData(EventSystem.current));
            _game.RunUntil(() => (long)_game.Server.State.Park["last_sim_update"] > simulated, 60);
            Assert.NotNull(_game.Service<IInstanceManager>().Main);
        }
    }
}
