/*
 * Tests ExecutionBatch on its own: entries wait until Execute, which hands all of them, in order,
 * to ExecutionDelegate; while that set is executing, a further Execute sends nothing until Reset;
 * and AssemblingData values are read at send time. xUnit creates a fresh instance for each test,
 * so every test starts with an empty batch and an empty _sent, where the delegate records each
 * output list.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.WebServices.Batches;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using Xunit;

namespace Quatatia.Tests.WebServices
{
    public class ExecutionBatchTests
    {
        private class Target : IExecutionBatchTarget
        {
            public void ActionDone(ExecutionBatchResult result)
            {
            }

            public void ActionFailed(ExecutionBatchResult result)
            {
            }
        }

        private readonly ExecutionBatch _batch = new ExecutionBatch("batch_lazy");
        private readonly List<List<Dictionary<string, object>>> _sent = new List<List<Dictionary<string, object>>>();

        public ExecutionBatchTests()
        {
            _batch.ExecutionDelegate = (batch, output) => _sent.Add(output);
        }

        private ExecutionBatchEntry Entry(string command)
        {
            return new ExecutionBatchEntry { Target = new Target(), Data = new Dictionary<string, object> { { "command_name", command } } };
        }

        [Fact]
        public void QueuedActionsAreSentTogetherInTheirOrder()
        {
            _batch.AddBatchAction(Entry("createBuilding"));
            _batch.AddBatchAction(Entry("sellItem"));
            Assert.Empty(_sent);

            _batch.Execute();

            var sent = Assert.Single(_sent);
            Assert.Equal(new object[] { "createBuilding", "sellItem" }, sent.ConvertAll(d => d["command_name"]));
            // After sending, the entries move to the executing set, and QueuedBatch becomes null.
            Assert.Equal(2, _batch.ExecutingBatch.Count);
            Assert.Null(_batch.QueuedBatch);
        }

        [Fact]
        public void ANewBatchWaitsUntilTheExecutingOneIsAnswered()
        {
            _batch.AddBatchAction(Entry("createBuilding"));
            _batch.Execute();
            _batch.AddBatchAction(Entry("updateBuilding"));

            // While a batch is still executing, a second Execute sends nothing.
            _batch.Execute();
            Assert.Single(_sent);

            // After Reset, the waiting updateBuilding entry is sent on its own.
            _batch.Reset();
            _batch.Execute();
            Assert.Equal(2, _sent.Count);
            Assert.Equal("updateBuilding", _sent[1][0]["command_name"]);
        }

        [Fact]
        public void AssemblingDataIsWrittenIntoTheDataWhenTheBatchIsSent()
        {
            var entry = Entry("collectTicketOffice");
            entry.AssemblingData = new Dictionary<string, int> { { "collected_money", 3 } };
            _batch.AddBatchAction(entry);
            // Changed after the entry was queued; the sent data shows 8, so the value is read when
            // the batch is sent, not when the entry is added.
            entry.AssemblingData["collected_money"] = 8;

            _batch.Execute();

            Assert.Equal(8, _sent[0][0]["collected_money"]);
        }
    }
}
