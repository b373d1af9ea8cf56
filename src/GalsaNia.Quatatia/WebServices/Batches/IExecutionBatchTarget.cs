using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.WebServices.DataTransfer;

namespace GalsaNia.Quatatia.WebServices.Batches
{
    /// <summary>
    /// What an entry of an execution batch reports the server's result to.
    /// </summary>
    public interface IExecutionBatchTarget
    {
        void ActionDone(ExecutionBatchResult result);

        void ActionFailed(ExecutionBatchResult result);

        /// <summary>
        /// The entity the target acts for, whose cell the batch entry notes; none for a plain command.
        /// </summary>
        GameEntity GetEntity()
        {
            return null;
        }
    }
}
