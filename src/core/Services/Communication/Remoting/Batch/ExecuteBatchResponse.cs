/*
 * Shape of the reply to a batch execution. Results in batch follow the order of the entries sent,
 * and BatchManager relies on that order to pair them. Each result's data stays a raw JToken, and a
 * non-null exception carries a message that ToString returns.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.WebServices.DataTransfer
{
    public class BatchException
    {
        public string Message { get; set; }

        public override string ToString()
        {
            return Message;
        }
    }

    public class ExecuteBatchResponse
    {
        public List<ExecutionBatchResult> batch { get; set; }
        public string batch_id { get; set; }
        public BatchException exception { get; set; }
    }

    public class ExecutionBatchResult
    {
        public string action { get; set; }
        public bool success { get; set; }
        public string created_object_id { get; set; }
        public JToken data { get; set; }
    }
}
