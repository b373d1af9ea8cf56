using System.Collections.Generic;
using GalsaNia.Quatatia.WebServices.DataTransfer;

namespace GalsaNia.Scripts.Debugging.Commands {

    /// <summary>
    /// Supports all debug commands concept
    /// </summary>
    public abstract class AbstractDebugCommandHandler {

        /// <summary>
        /// Name of command
        /// </summary>
        public abstract string CommandName { get; }

        /// <summary>
        /// Called after sending debug command
        /// </summary>
        public abstract void ExecuteCommand();

        /// <summary>
        /// Called while creating dummy command
        /// </summary>
        /// <param name="data">Dictionary to add key value pairs</param>
        public abstract void AddTransferData(Dictionary<string, object> data);

		/// <summary>
		/// Called after receiving result of command
		/// </summary>
		/// <param name="result">Complete Data</param>
		public virtual void ActionDone(ExecutionBatchResult result) { }
        
    }

}
