using System.Linq;
using GalsaNia.Code.Scripts.DebugView;
using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json.Linq;
using Quatatia.Tests.Start;
using UnityEngine;
using Xunit;

namespace Quatatia.Tests.Jobs
{
    /// <summary>
    /// Jobs 17 and 18 from the start: settings, profile, support; the debug view and its modes.
    /// </summary>
    [Collection("Engine loop")]
    public class ProfileTests : IClassFixture<GameStart>
    {
        private readonly GameStart _game;

        public ProfileTests(GameStart game)
        {
            _game = game;
        }

        // what the debug view's test granted (the tests share the start)
        private static int DebugGranted;

        private uint Premium
        {
            get { return _game.Service<IBalanceProvider>().GetBalance(Currency.Premium); }
        }

        /// <summary>The start's first simulation hands the support's reward to the client, which fetches it.</summary>
        private JObject FetchedSupportReward()
        {
            var reward = (JObject)_game.Server.State.User["support_rewards"][0];
            _game.RunUntil(() => reward["fetched"] != null);
            _game.RunFor(0.5);
            return reward;
        }

        [Fact]
        public void TheSupportsRewardIsGrantedOnce()
        {
            FetchedSupportReward();

            Assert.Equal(20 + 15, _game.Server.State.Balance("premium") - DebugGranted);
            Assert.Equal(_game.Server.State.Balance("premium"), (int)Premium);
        }

        [Fact]
        public void TheDebugViewExecutesAnActionThatGrantsPremium()
        {
            FetchedSupportReward();
            var view = Object.FindObjectOfType<DebugView>();
            uint premium = Premium;
            int server = _game.Server.State.Balance("premium");

            GUIInput.Click("Debug");
            _game.RunFor(0.2);
            GUIInput.Click("Actions");
            _game.RunFor(0.2);
            Assert.Equal("Actions", view.CurrentMode.Name);
            GUIInput.Click("GrantBalanceAction");
            GUIInput.Type("Amount:", "25");
            GUIInput.Type("Currency:", "Premium");
            GUIInput.Click("Execute Action");
            _game.RunUntil(() => _game.Server.State.Balance("premium") != server);

            Assert.Equal(premium + 25, Premium);
            Assert.Equal(server + 25, _game.Server.State.Balance("premium"));
            DebugGranted += 25;
        }
    }
}
