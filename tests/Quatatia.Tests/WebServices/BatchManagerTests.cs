/*
 * Drives the real batch manager against the recording message queue: the lazy batch is sent as one
 * executeBatch request once the manager's timer adds up to fifteen seconds, an instant command
 * sends at once, and each entry's server result reaches ActionDone or ActionFailed of its command.
 * The static constructor wires one locator for every test, and the instance constructor installs
 * it again before each test, because another class in this collection replaces
 * ServiceLocator.Instance and clears it. AnswerLastBatch plays the server: it answers the last
 * sent message and runs RemoteServices.TimedUpdate so the answer is delivered.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Util;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Systemlog;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.WebServices.Batches;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Quatatia.Tests.WebServices
{
    /// <summary>
    /// Commands run at once on the client and go to the server in the lazy batch; the server's result of each
    /// comes back to the command that sent it.
    /// </summary>
    [Collection("Engine loop")]
    public class BatchManagerTests
    {
        /// <summary>
        /// An empty MonoBehaviour, so that a component can be registered as the ICoroutineStarter.
        /// </summary>
        private class CoroutineHost : MonoBehaviour, ICoroutineStarter
        {
        }

        /// <summary>
        /// Records which callbacks reach it: Executed from ExecuteCommand, and Done or Failed from
        /// the server's result for its entry.
        /// </summary>
        private class PlaceBench : AbstractCommand
        {
            public bool Executed;
            public ExecutionBatchResult Done;
            public ExecutionBatchResult Failed;

            public PlaceBench(bool instant = false)
            {
                if (instant)
                {
                    // Only the instant flag changes the batch type; otherwise the command goes
                    // with the lazy batch, as the first test expects.
                    _batchType = BatchType.Instant;
                }
            }

            public override string CommandName
            {
                get { return "createDecoration"; }
            }

            protected override void ExecuteCommand()
            {
                Executed = true;
            }

            protected override void AddTransferData(Dictionary<string, object> data)
            {
                // This method adds only prototype_id; the command_name and client_time checked in
                // the request come from outside it.
                data.Add("prototype_id", "bench");
            }

            public override void ActionDone(ExecutionBatchResult result)
            {
                Done = result;
            }

            public override void ActionFailed(ExecutionBatchResult result)
            {
                Failed = result;
            }
        }

        // the commands keep the services they use once for all (static), so all tests share one client
        private static readonly ServiceManager Locator = new ServiceManager();
        /// <summary>
        /// Every sent message stays in this shared list across tests, so the tests compare counts
        /// taken before and after.
        /// </summary>
        private static readonly FakeMessageQueue Queue = new FakeMessageQueue();
        private static readonly RemoteServices Remote;
        private static readonly BatchManager Manager;

        static BatchManagerTests()
        {
            var locator = Locator;
            ServiceLocator.Instance = locator;
            locator.RegisterSingleton<IMessageBus, MessageBus>();
            // RemoteServices runs on the fake queue, so no request leaves the process.
            Remote = new RemoteServices(Queue, new JsonDotNetConverter());
            Remote.EndPoint = "http://127.0.0.1:5080/";
            locator.RegisterInstance<IRemoteServices>(null, Remote);
            locator.RegisterSingleton<IBatchService, BatchService>();
            locator.RegisterSingleton<IBatchManager, BatchManager>();
            locator.RegisterInstance<ICoroutineStarter>(null, new GameObject("host").AddComponent<CoroutineHost>());
            locator.RegisterInstance<IProductManager>(null, null);
            locator.RegisterInstance<IInstanceManager>(null, null);
            locator.RegisterInstance<IStatistics>(null, null);
            locator.RegisterInstance<ISystemlog>(null, null);
            // The manager is taken from the locator rather than constructed, so the tests inspect
            // the same singleton the locator hands out; Initialize runs once here, before any test
            // executes a command.
            Manager = (BatchManager)locator.GetService<IBatchManager>();
            Manager.Initialize();
        }

        public BatchManagerTests()
        {
            // Puts back this class's locator before each test.
            ServiceLocator.Instance = Locator;
        }

        private static void AnswerLastBatch(params bool[] success)
        {
            // Answers the most recent message with one result per flag; the tests expect the i-th
            // result to reach the i-th command of that batch.
            var message = Queue.Sent[Queue.Sent.Count - 1];
            var results = new JArray();
            foreach (var done in success)
            {
                results.Add(new JObject { { "action", "createDecoration" }, { "success", done }, { "data", new JObject { { "placed", done } } } });
            }
            // The batch id is read from the request's second parameter, so the answer names the
            // batch that was actually sent.
            var batchId = (string)JObject.Parse(message.postData)["params"][1];
            Queue.Answer(message, new JObject { { "id", message.requestId }, { "result", new JObject { { "batch", results }, { "batch_id", batchId } } } }.ToString());
            // Answers wait in the fake queue until TimedUpdate collects them and dispatches them
            // to their calls.
            Remote.TimedUpdate(0.1f);
        }

        [Fact]
        public void ACommandRunsAtOnceAndIsSentWithTheLazyBatchAfterFifteenSeconds()
        {
            // Counting from the current number of sent messages keeps this test independent of
            // earlier ones on the shared queue.
            int sent = Queue.Sent.Count;
            var first = new PlaceBench();
            var second = new PlaceBench();
            first.Execute();
            second.Execute();

            Assert.True(first.Executed);
            // Executing the commands has put nothing on the wire yet.
            Assert.Equal(sent, Queue.Sent.Count);
            // 14 seconds are not enough; the next second brings the total to 15 and triggers the
            // send.
            Manager.TimedUpdate(14f);
            Assert.Equal(sent, Queue.Sent.Count);
            Manager.TimedUpdate(1f);

            // Both commands travel in one message.
            var request = JObject.Parse(Assert.Single(Queue.Sent.GetRange(sent, Queue.Sent.Count - sent)).postData);
            Assert.Equal("commands", (string)request["source"]);
            Assert.Equal("executeBatch", (string)request["method"]);
            var batch = (JArray)request["params"][0];
            Assert.Equal(2, batch.Count);
            Assert.Equal("createDecoration", (string)batch[0]["command_name"]);
            Assert.Equal("bench", (string)batch[0]["prototype_id"]);
            Assert.NotNull(batch[0]["client_time"]);

            // The first entry succeeds and the second fails, so each outcome is checked against
            // both callbacks.
            AnswerLastBatch(true, false);
            Assert.True((bool)first.Done.data["placed"]);
            Assert.Null(first.Failed);
            Assert.NotNull(second.Failed);
            Assert.Null(second.Done);
            // Once the answer is handled, the lazy batch holds no executing batch.
            Assert.Null(Manager.LazyBatch.ExecutingBatch);
        }

        [Fact]
        public void AnInstantCommandSendsTheBatchAtOnce()
        {
            int sent = Queue.Sent.Count;
            var command = new PlaceBench(true);
            command.Execute();

            // Exactly one message goes out at once, with no TimedUpdate.
            Assert.Equal(sent + 1, Queue.Sent.Count);
            AnswerLastBatch(true);
            Assert.NotNull(command.Done);
        }
    }
}
