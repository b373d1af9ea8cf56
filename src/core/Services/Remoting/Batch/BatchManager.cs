/*
 * Sends queued game actions to the server in batches and routes each reply back to the objects
 * that queued the actions. Actions gather in a single lazy batch, which is flushed once the summed
 * update time reaches 15 or when the game pauses. A flush goes through ExecuteBatch to the batch
 * service. Replies carrying the lazy batch id are paired with the executing entries by position,
 * each target is told of success or failure, and the batch is then reset. Request errors and
 * server exceptions end the game through a TerminateGameMessage.
 */
using Newtonsoft.Json;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Error;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using System;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.WebServices.Batches
{
    /// <summary>
    /// Serves the calling/executing of batches.
    /// </summary>
    public class BatchManager : InitializableService, IUpdatable, IBatchManager
    {
        IBatchService _batchService;

        /// <summary>
        /// Each flush sends this batch's id, and replies are matched to the batch by comparing it
        /// with batch_id.
        /// </summary>
        private ExecutionBatch _lazyBatch;

        float _lazyBatchTimer;
        /// <summary>
        /// Flush interval, compared against the running sum of dtime values.
        /// </summary>
        const int BATCH_TIMER_DELAY = 15;

        public BatchManager(IMessageBus messageBus, IBatchService batchService)
            : base(messageBus)
        {
            _batchService = batchService;

            _lazyBatch = new ExecutionBatch("batch_lazy");
            // Wiring the delegate here makes every Execute of the lazy batch send through this
            // manager.
            _lazyBatch.ExecutionDelegate = ExecuteBatch;
        }

        public override int PriorityNum { get { return 4; } }

		public ExecutionBatch LazyBatch 
		{
			get 
			{
				return _lazyBatch;
			}
		}

        /// <summary>
        /// Passes the batch id along so the reply can be traced back to this batch.
        /// </summary>
        public void ExecuteBatch(ExecutionBatch batch, List<Dictionary<string, object>> data)
        {	
            _batchService.ExecuteBatch(data, batch.Id);
        }

        public void SetUpdater(IUpdater updater)
        {
            updater.AddUpdatable(this);
        }

        /// <summary>
        /// With a dtime of 0.5, the thirtieth call reaches 15 and flushes. The timer resets to 0
        /// even if Execute sent nothing because a batch was still awaiting its reply, and any time
        /// past 15 is dropped.
        /// </summary>
        public bool TimedUpdate(float dtime)
        {
           _lazyBatchTimer += dtime;

            if (_lazyBatchTimer >= BATCH_TIMER_DELAY)
            {
                _lazyBatch.Execute();
                _lazyBatchTimer = 0;
            }

            return true;
        }

        public bool OnFixedUpdate(float dtime)
        {
            return true;
        }

        protected override void InitializeSelf()
        {
            _batchService.executeBatch.OnComplete += executeBatch_OnComplete;
            _batchService.executeBatch.OnError += OnError;

            AddSubscribtionForCleanup(_bus.Subscribe<GamePausedMessage>(OnGamePaused));

            IsInitializedSelf = true;
        }

        /// <summary>
        /// Flushes at once on pause and restarts the interval.
        /// </summary>
        private void OnGamePaused(GamePausedMessage msg)
        {
            _lazyBatch.Execute();
            _lazyBatchTimer = 0;
        }

        protected override void DeInitializeSelf()
        {
            _batchService.executeBatch.OnComplete -= executeBatch_OnComplete;
            _batchService.executeBatch.OnError -= OnError;

            _lazyBatch.DeInitialize();
        }

        void OnError(WebError error)
        {
            _bus.Publish(new TerminateGameMessage(this, TerminateError.UncaughtException, error));
        }

        void executeBatch_OnComplete(ExecuteBatchResponse data)
        {
            // A server exception ends the game, but results with a matching id are still processed
            // below.
            if (data.exception != null)
            {
                _bus.Publish(new TerminateGameMessage(this, TerminateError.UncaughtException, new WebError { message = data.exception.Message }));
            }

            if (data.batch_id == _lazyBatch.Id)
            {
                ProcessBatchResult(data, _lazyBatch);
            }
        }

        /// <summary>
        /// Results are paired with entries by index, so the reply must list them in the order sent
        /// and no more of them than were sent. Reset clears ExecutingBatch; until it runs, Execute
        /// sends nothing more.
        /// </summary>
        void ProcessBatchResult(ExecuteBatchResponse eventResult, ExecutionBatch executedBatch)
        {
            int counter = 0;
            foreach (ExecutionBatchResult result in eventResult.batch)
            {
                var entries = executedBatch.ExecutingBatch;
                var entry = entries[counter];

                if (result.success)
                {
                    entry.Target.ActionDone(result);
                }
                else
                {
                    entry.Target.ActionFailed(result);
                }

                counter++;
            }

            executedBatch.Reset();
        }
    }
}
