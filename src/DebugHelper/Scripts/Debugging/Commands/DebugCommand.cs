/*
 * Adapts an AbstractDebugCommandHandler to the AbstractCommand pipeline. The command name,
 * transfer data, execution and result handling are all forwarded to the wrapped handler, and the
 * command is marked as an instant batch.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.WebServices.DataTransfer;

namespace GalsaNia.Scripts.Debugging.Commands {

    /// <summary>
    /// Generic debug command
    /// </summary>
    public class DebugCommand : AbstractCommand {

        private AbstractDebugCommandHandler _handler;
        
        public DebugCommand(AbstractDebugCommandHandler handler) {
            _handler = handler;
            // The batch type is set only here, so every debug command uses the Instant batch type
            // whatever its handler is.
            _batchType = BatchType.Instant;
        }

        /// <inheritdoc/>
        public override string CommandName {
            get {
                return _handler.CommandName;
            }
        }

        /// <inheritdoc/>
        protected override void AddTransferData(Dictionary<string, object> data) {
            _handler.AddTransferData(data);
        }

        /// <inheritdoc/>
        protected override void ExecuteCommand() {
            _handler.ExecuteCommand();
        }

        /// <inheritdoc/>
        public override void ActionDone(ExecutionBatchResult result) {
			// The base result handling runs before the handler sees the result.
			base.ActionDone(result);
			_handler.ActionDone(result);
        }
    }

}
