/*
 * One queued server action. GetServerCallOutput returns Data itself for a single-data entry. When
 * UseMultipleDataInstances is set, it returns a new dictionary with "action" set to Action and
 * "instances" set to DataInstances.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.WebServices.Batches
{
    public class ExecutionBatchEntry
    {
        #region VARIABLES
        public IExecutionBatchTarget Target;
        public int CellX;
        public int CellY;
        public bool UseMultipleDataInstances;
        public Dictionary<string, object> Data;
        /// <summary>
        /// ExecutionBatch.Execute copies these values into Data just before sending.
        /// </summary>
        public Dictionary<string, int> AssemblingData;
        public string Action;
        public List<Dictionary<string, object>> DataInstances;

        #endregion

        #region MAIN METHODS
        /// <summary>
        /// Returns the server call output for batch execution.
        /// </summary>
        public Dictionary<string, object> GetServerCallOutput()
        {
            if (UseMultipleDataInstances)
            {
                var serverCallOutput = new Dictionary<string, object>();
                serverCallOutput.Add("action", Action);
                serverCallOutput.Add("instances", DataInstances);

                return serverCallOutput;
            }

            return Data;
        }

        #endregion
    }
}
