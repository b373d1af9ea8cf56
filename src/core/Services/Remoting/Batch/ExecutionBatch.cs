/*
 * Keeps two lists of entries: QueuedBatch collects new actions, and ExecutingBatch holds those
 * already sent and awaiting a reply. Execute moves the whole queue to ExecutingBatch, turns each
 * entry into its server output and passes the list to ExecutionDelegate. Reset clears
 * ExecutingBatch once the reply is handled. Only one batch is in flight at a time, and actions
 * added meanwhile go into a new queue created on demand.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.WebServices.Batches
{
    public class ExecutionBatch
    {
        /// <summary>
        /// Null until the first action is added, and null again after each Execute.
        /// </summary>
        public List<ExecutionBatchEntry> QueuedBatch;
        public List<ExecutionBatchEntry> ExecutingBatch;
        /// <summary>
        /// Must be set before Execute has anything to send, or invoking it throws
        /// NullReferenceException.
        /// </summary>
        public VoidDelegate ExecutionDelegate;
        public readonly string Id;

        public ExecutionBatch(string id)
        {
            Id = id;
        }

        /// <summary>
        /// Queues an entry with a single data dictionary; Data is later sent as it is, and Action
        /// is left unset.
        /// </summary>
        public void AddBatchActionForEntity(IExecutionBatchTarget target, int cellX, int cellY, Dictionary<string, object> data)
        {
            var newBatchEntry = new ExecutionBatchEntry();
            newBatchEntry.Target = target;
            newBatchEntry.CellX = cellX;
            newBatchEntry.CellY = cellY;
            newBatchEntry.Data = data;
            newBatchEntry.UseMultipleDataInstances = false;

            AddBatchAction(newBatchEntry);
        }

        /// <summary>
        /// Adds the data of an entity to the queued multi-instance entry of the given action.
        /// </summary>
        public void AddEntityToMultiBatchAction(IExecutionBatchTarget target, string action, string id, Dictionary<string, object> data)
        {
            if (QueuedBatch == null)
            {
                InitQueuedBatch();
            }

            if (data == null)
            {
                data = new Dictionary<string, object>();
            }
            // Changes the caller's dictionary; if it already has an "id" key, Add throws
            // ArgumentException.
            data.Add("id", id);

            bool multiBatchExists = false;
            // Merges into the first queued entry with the same action, whatever its target. Two
            // calls with action "move" and ids "a" then "b" give one entry with two instances,
            // targeting the first caller. Entries that are already executing are not searched.
            foreach (var multiBatch in QueuedBatch)
            {
                if (multiBatch.Action == action)
                {
                    multiBatch.DataInstances.Add(data);
                    multiBatchExists = true;
                    break;
                }
            }

            if (!multiBatchExists)
            {
                var newBatchEntry = new ExecutionBatchEntry();
                newBatchEntry.Target = target;
                // The cell comes from the target entity's position, whereas
                // AddBatchActionForEntity takes it from the caller.
                newBatchEntry.CellX = target.GetEntity().Spatial.Cell.X;
                newBatchEntry.CellY = target.GetEntity().Spatial.Cell.Y;
                newBatchEntry.Action = action;
                newBatchEntry.UseMultipleDataInstances = true;
                var dataInstances = new List<Dictionary<string, object>>();
                dataInstances.Add(data);
                newBatchEntry.DataInstances = dataInstances;

                QueuedBatch.Add(newBatchEntry);
            }
        }

        /// <summary>
        /// Adds a batch entry to the queued batch list. 
        /// This list will be sent to server and executed upon next batch execution.
        /// </summary>
        public void AddBatchAction(ExecutionBatchEntry newEntry)
        {
            if (QueuedBatch == null)
            {
                InitQueuedBatch();
            }

            QueuedBatch.Add(newEntry);
        }

        /// <summary>
        /// Execute the queued batch - send it to server and move from queed to executing
        /// </summary>
        public void Execute()
        {
            // Does nothing while a batch awaits its reply or when nothing is queued; queued
            // entries then wait for a later call.
            if (ExecutingBatch == null && QueuedBatch != null && QueuedBatch.Count > 0)
            {
                foreach (ExecutionBatchEntry queuedEntry in QueuedBatch)
                {
                    // AssemblingData values overwrite keys of the same name in Data. For example,
                    // {"count": 3} sets Data["count"] to 3, and Data must exist for such an entry.
                    if (queuedEntry.AssemblingData != null)
                    {
                        foreach (KeyValuePair<string, int> valueEntry in queuedEntry.AssemblingData)
                        {
                            queuedEntry.Data[valueEntry.Key] = valueEntry.Value;
                        }
                    }
                }

                // The queue is swapped out before the delegate runs, so actions added during the
                // send start a new queue.
                ExecutingBatch = QueuedBatch;
                QueuedBatch = null;

                List<Dictionary<string, object>> serverCallOutput = new List<Dictionary<string, object>>();
                for (int i = 0; i < ExecutingBatch.Count; i++)
                {
                    serverCallOutput.Add(ExecutingBatch[i].GetServerCallOutput());
                }

                ExecutionDelegate(this, serverCallOutput);
            }
        }

        public void DeInitialize()
        {
            ExecutingBatch = null;
            QueuedBatch = null;
        }

        /// <summary>
        /// Drops only the in-flight list and keeps the queue.
        /// </summary>
        public void Reset()
        {
            ExecutingBatch = null;
        }

        private void InitQueuedBatch()
        {
            QueuedBatch = new List<ExecutionBatchEntry>();
        }

        #region DELEGATES
        /// <summary>
        /// Delegate for passing the server call output for batch execution.
        /// </summary>
        public delegate void VoidDelegate(ExecutionBatch batch, List<Dictionary<string, object>> serverCallOutpit);

        #endregion
    }
}
