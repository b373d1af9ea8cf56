/*
 * Sends a list of command data dictionaries under a batch id through the executeBatch call.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.WebServices.DataTransfer;

namespace GalsaNia.Quatatia.WebServices.Batches
{
    public interface IBatchService
    {
        UpJsonCall<ExecuteBatchResponse> executeBatch { get; }

        void ExecuteBatch(List<Dictionary<string, object>> batchData, string batchId);
    }
}
