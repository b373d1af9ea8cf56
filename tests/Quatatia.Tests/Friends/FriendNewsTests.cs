/*
 * Runs a park-simulation batch through the in-process game server loaded from test data, and reads
 * the answer into the client's response type the way the client's command does. The friend news
 * from that answer is then fed to the friend visit and message managers. The unread-count messages
 * they publish on the bus are checked before and after the player reads their messages on the
 * server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GalsaNia.Core.Messages;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Friends.Backend;
using GalsaNia.Quatatia.Modules.Friends.ManagerHelper;
using GalsaNia.Quatatia.Modules.Friends.Messages;
using GalsaNia.Quatatia.Park.Simulation;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Quatatia.Tests.Friends
{
    /// <summary>
    /// The friends' news of a park simulation, read from the game-server stand-in as the client reads them.
    /// </summary>
    public class FriendNewsTests
    {
        /// <summary>
        /// Game state is loaded from the data folder beside the test binaries. The Rpc works on
        /// this state, so server-side changes such as reading messages carry into the next
        /// simulation call within the same test.
        /// </summary>
        private readonly GameServer.GameState _state = GameServer.GameState.Load(Path.Combine(AppContext.BaseDirectory, "data"));

        /// <summary>
        /// The news of an updateParkSimulation batch, read into the client's answer as its command does.
        /// </summary>
        private GetFriendNewsResponse Simulate(GameServer.Rpc rpc)
        {
            // The command simulates up to the park's stored last_sim_update, with zero absent
            // seconds and zero visitors.
            var command = new JObject
            {
                { "command_name", "updateParkSimulation" }, { "new_sim_update", _state.Park["last_sim_update"] }, { "absent_seconds", 0 }, { "visitors", 0 }
            };
            // The single command is wrapped in a batch and run as "batch_instant".
            var answer = rpc.Invoke("executeBatch", new JArray { new JArray { command }, "batch_instant" });
            var response = new ParkSimulationResponse();
            // Only the first batch entry's data is used. It is written back to compact JSON and
            // populated into the response by the client's converter.
            RemoteServices.Converter.PopulateObject(response, answer["batch"][0]["data"].ToString(Formatting.None), false);
            return response.FriendNews;
        }

        [Fact]
        public void TheNewsNameTheFriendWithAMessageUntilThePlayerHasReadIt()
        {
            var rpc = new GameServer.Rpc(_state);
            var bus = new MessageBus();
            var counts = new List<int>();
            bus.Subscribe<UnreadMessagesCountChangedMessage>(m => counts.Add(m.Count));
            // Every dependency except the bus is null. The calls made in this test run with that.
            var visits = new FriendVisitManager(null, bus, null, null, null, null, null, null);
            var messages = new FriendMessagesManager(null, bus);

            var news = Simulate(rpc);
            visits.FriendNewsReceived(news);
            messages.FriendsNewsReceived(news);
            // Reading the messages on the server marks them as read, so the next simulation's news
            // reports none unread.
            rpc.Invoke("getMessages", new JArray { "5f1a00000000000000000801" });
            messages.FriendsNewsReceived(Simulate(rpc));

            // Exactly two count messages are expected: 1 after the first news and 0 after the
            // messages were read.
            Assert.Equal(new[] { 1, 0 }, counts);
        }
    }
}
