/*
 * Client for the "commands" service with one call, executeBatch. ExecuteBatch prepares a message
 * whose parameters are the entry outputs followed by the batch id, then queues it. The reply
 * arrives through executeBatch's events, which BatchManager subscribes to.
 */
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.WebServices.Batches
{
    public class BatchService : BaseService, IBatchService
    {
        public BatchService(IRemoteServices remoting)
            : base(remoting, "commands")
        {
            executeBatch = new UpJsonCall<ExecuteBatchResponse>(this, "executeBatch");
        }

        public UpJsonCall<ExecuteBatchResponse> executeBatch { get; private set; }

        public void ExecuteBatch(List<Dictionary<string, object>> batchData, string batchId)
        {
            var message = RemoteServices.CreateMessage();
            executeBatch.PrepareMessage(message, batchData, batchId);
            RemoteServices.QueueMessage(executeBatch, message);
        }
    }
}
