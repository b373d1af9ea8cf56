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
    /// to the server.
    /// </summary>
    [Collection("Engine loop")]
    public class StartTests : IDisposable
    {
        // the game constants are taken once for all (static), as the commands' services are: the start's own
        private static readonly FieldInfo Constants = typeof(Const).GetField("_gameConstants", BindingFlags.NonPublic | BindingFlags.Static);

        private readonly GameServer.Server _server = new GameServer.Server(GameServer.GameState.Load(Path.Combine(AppContext.BaseDirectory, "data")));
        private readonly object _constants = Constants.GetValue(null);

        public StartTests()
        {
            PlayerLoop.Reset();
            CommandServices.Keep();
            Constants.SetValue(null, null);
            _server.Start(GameServer.Program.DefaultPort);
        }

        public void Dispose()
        {
            PlayerLoop.Reset();
            _server.Stop();
            ServiceLocator.Instance = null;
            CommandServices.GiveBack();
            Constants.SetValue(null, _constants);
        }

        [Fact]
        public void TheGameStartsAndRunsItsPark()
        {
            long simulatedUntil = (long)_server.State.Park["last_sim_update"];
            Assert.True(Program.LoadScene());
            bool initialized = false;
            ServiceLocator.Instance.GetService<IMessageBus>().Subscribe<AllInitializedMessage>(m => initialized = true);
            Instance park = null;
            Func<GameEntity[]> visitors = () => park.EntityManager.GetEntities().Where(e => e.HasModule<VisitorDesireModule>() && e.GetModule<AgentModule>().Controller != null).ToArray();

            RunUntil(() => initialized && (park = ServiceLocator.Instance.GetService<IInstanceManager>().Main) != null && visitors().Length > 0);
            var walked = visitors().ToDictionary(v => v, v => v.GetModule<AgentModule>().Controller.AAC.transform.position);
            var animals = park.EntityManager.GetEntities().Where(e => e.HasModule<AnimalDataProvider>()).ToArray();
            Func<string[]> hungry = () => animals.Where(a => a.GetModule<AnimalDataProvider>().Data.ActiveNeeds[NeedType.Food]).Select(a => a.GetModule<ITemplateNameProviderModule>().TemplateName).ToArray();
            // a visitor may stand watching an enclosure for a while: one of them walks on
            RunUntil(() => hungry().Length > 0 && (long)_server.State.Park["last_sim_update"] > simulatedUntil
                && walked.Any(v => !v.Key.Disposed && Vector3.Distance(v.Value, v.Key.GetModule<AgentModule>().Controller.AAC.transform.position) > 1));

            Assert.Equal(3, animals.Length);
            Assert.Equal(new[] { "lion", "lion" }, hungry());
            var office = ServiceLocator.Instance.GetService<ITicketOfficeManager>().TicketOffice.GetModule<BuildingDataProvider>();
            Assert.True(office.Data.TicketOfficeInfo.Money > 0);
            Assert.True((double)_server.State.Park["buildings"][0]["ticket_office_info"]["money"] > 0);
        }

        /// <summary>Runs frames in real time, as the host does, until the condition holds (at most 30 s).</summary>
        private static void RunUntil(Func<bool> condition)
        {
            Program.RunRealTime(elapsed =>
            {
                if (condition())
                {
                    return true;
                }
                Assert.True(elapsed < 30, "timed out");
                return false;
            });
        }
    }
}
