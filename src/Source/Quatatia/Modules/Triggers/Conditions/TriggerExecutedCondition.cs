/*
 * Condition met once a given trigger has run. Progress starts at 1 when that trigger is no longer
 * among the manager's active triggers, and it rises by one on each matching
 * TriggerExecutedMessage.
 */
using System;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Triggers.Messages;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions {
	[Serializable]
	public class TriggerExecutedCondition : VOCondition, IGooglePlayCondition {
		[NonSerialized]
		private ITriggerManager _triggerManager;

		public TriggerExecutedCondition() {
		}


        public string trigger_id { get; set; }
		/// <summary>
		/// An id that was never loaded also counts as done, because only active triggers are
		/// searched.
		/// </summary>
		protected override int CalcProgress() {
			if (_triggerManager.GetTriggerById(trigger_id) == null) {
				return 1;
			}
			return 0;
		}

		protected override void Init() {
			_triggerManager = ServiceLocator.Instance.GetService<ITriggerManager>();
			Subscribe(_bus.Subscribe<TriggerExecutedMessage>(OnTriggerExecuted));
		}

		private void OnTriggerExecuted(TriggerExecutedMessage msg) {
			if (msg.Trigger.Id == trigger_id) {
				Progress += 1;
			}
		}

		public override string GetTaskText() {
			return string.Empty;
		}
	}
}
