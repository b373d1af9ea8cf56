/*
 * Base class for player commands that are validated, queued in the shared lazy batch and sent to
 * the web services. Execute first runs ValidateExecution, which can finish asynchronously and
 * re-enters Execute through ExecutionValidated. On the second pass the command is added to the
 * batch, its local effect runs, and the transfer data is filled with the command name, the
 * adjusted client time and the subclass fields. Instant commands then flush the lazy batch at
 * once. The services are static, so all command instances share them.
 */
namespace GalsaNia.Quatatia.Modules.Commands {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Core.Messages;
    using Core.Service;
    using Quatatia.Modules.Effects;
    using Quatatia.Modules.Effects.Messages;
    using Quatatia.Modules.Items.Products;
    using Quatatia.Modules.Statistics;
    using Quatatia.Modules.Systemlog;
    using Quatatia.Park;
	using Quatatia.WebServices.Batches;
    using Quatatia.WebServices.DataTransfer;

    public abstract class AbstractCommand : ICommand, IExecutionBatchTarget {
        public enum BatchType {
            Instant,
            Lazy
        }

        /// <summary>
        /// Resolved by the first constructor that finds them null, then reused by every later
        /// command.
        /// </summary>
        protected static IBatchManager _batchManager;
        protected static IMessageBus _messageBus;
        protected static IProductManager _productManager;
        protected static IInstanceManager _instanceManager;
        protected static IStatistics _statistics;
        protected static ISystemlog _systemlog;

        protected static Core.Util.ICoroutineStarter _coroutineStarter;
        
        protected BatchType _batchType;
        private Dictionary<string, object> _data;
        
        private bool _validated;

        public System.Action<AbstractCommand> CommandCallback;

        /// <summary>
        ///     Constructor.
        /// </summary>
        public AbstractCommand() {
            if (_batchManager == null) {
                _batchManager = ServiceLocator.Instance.GetService<IBatchManager>();
            }
            if (_messageBus == null) {
                 _messageBus = ServiceLocator.Instance.GetService<IMessageBus>();
            }
            if (_instanceManager == null) {
                _instanceManager = ServiceLocator.Instance.GetService<IInstanceManager>();
            }
            if (_productManager == null) {
                _productManager = ServiceLocator.Instance.GetService<IProductManager>();
            }            
            if (_coroutineStarter == null) {
                _coroutineStarter = ServiceLocator.Instance.GetService<Core.Util.ICoroutineStarter>();
            }
            if (_statistics == null) {
                _statistics = ServiceLocator.Instance.GetService<IStatistics>();
            }            
            if (_systemlog == null) {
                _systemlog = ServiceLocator.Instance.GetService<ISystemlog>();
            }         
            // Commands are queued by default; a subclass sets Instant to have the batch sent as
            // soon as it executes.
            _batchType = BatchType.Lazy;
            _data = new Dictionary<string, object>();
        }

        protected abstract void ExecuteCommand();

        /// <summary>
        ///     Execute.
        /// </summary>
        public void Execute() {
            // Without validation Execute only starts it and returns. If an override never calls
            // ExecutionValidated, the command never runs.
            if (!_validated) {
                this.ValidateExecution();
                return;
            }
            // The batch entry holds the same dictionary as _data, so the values added after this
            // call still reach the batch.
            this.AddCommandToBatch();
            this.ExecuteCommand();
            _coroutineStarter.StartCoroutine(this.PlayExecutionEffects());

            // Dictionary.Add throws on a repeated key, so each instance can complete Execute only
            // once.
            _data.Add("command_name", this.CommandName);
            // The client time is UTC now shifted back by DateUtils.ClientServerTimeDiff.
            DateTime diffTime = DateTime.UtcNow.Subtract(Quatatia.Helper.DateUtils.ClientServerTimeDiff);
            _data.Add("client_time", diffTime);
            this.AddTransferData(_data);

            // The callback runs after all transfer data is filled in.
            if (CommandCallback != null) {
                CommandCallback(this);
            }
            if (_batchType == BatchType.Instant) {
                // Sends the whole lazy batch, including entries queued earlier by other commands.
                _batchManager.LazyBatch.Execute();
            }
        }

        /// <summary>
        ///     A hook if command execution runs in an async method,
        ///     or if it includes task and callback methods.
        /// </summary>
        protected virtual void ValidateExecution() {
			// The default accepts at once; asynchronous overrides call ExecutionValidated when
			// they are done.
			this.ExecutionValidated();
		}

        protected void ExecutionValidated() {
            this._validated = true;
            this.Execute();
        }

        protected     abstract void AddTransferData(Dictionary<string, object> data);

        /// <summary>
        /// Virtual, so a subclass can queue differently or not at all.
        /// </summary>
        protected virtual void AddCommandToBatch() {
            var entry = new ExecutionBatchEntry();
            entry.Target = this;
            entry.Data = this.TransferData;
            _batchManager.LazyBatch.AddBatchAction(entry);
        }
        
        /// <summary>
        ///     Command batch execution is only relvevant if command is executed instantly, 
        ///     else it will be added to the batch store.
        /// </summary>
        /// <returns>Command name as used in webserices.</returns>
        public abstract string CommandName {get;}

        /// <summary>
        /// By default there is no effect, and the coroutine ends at once.
        /// </summary>
        protected virtual IEnumerator PlayExecutionEffects() {
            yield break;
        }

        /// <summary>
        ///     Command redirect - for reference only.
        /// </summary>
        public virtual void ActionDone(ExecutionBatchResult result) {
        }
        
        /// <summary>
        ///     Command redirect - for reference only.
        /// </summary>
        public virtual void ActionFailed(ExecutionBatchResult result) {
        }

        public Dictionary<string, object> TransferData {
            get { return this._data; }
        }
    }
}
