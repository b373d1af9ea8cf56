/*
 * Loads trigger definitions through a template request. On initialization it registers every
 * trigger the user has not yet executed and listens for its fulfilment. A fulfilled trigger that
 * is not blocked runs SetTriggerExecutedCommand. One-shot triggers are then deregistered and kept
 * in SessionTriggers, while repeating ones reset their conditions and stay active. The template
 * result must arrive before InitializeSelf iterates _triggers.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Templates;
using GalsaNia.Quatatia.Modules.Triggers.Commands;
using GalsaNia.Quatatia.Modules.Triggers.Messages;
using GalsaNia.Quatatia.User;

namespace GalsaNia.Quatatia.Modules.Triggers {
	public class TriggerManager : InitializableService, ITriggerManager, ITemplateRequester {
		private List<VOTrigger> _activeTriggers;

		private IUserManager _userManager;

		private List<VOTrigger> _triggers;

		public IEnumerable<VOTrigger> ActiveTriggers {
			get {
				return _activeTriggers;
			}
		}

		public List<VOTrigger> SessionTriggers {
			get;
			private set;
		}

		public override int PriorityNum {
			get {
				return 5;
			}
		}
		public TriggerManager(IMessageBus bus, IUserManager userManager) : base(bus) {
			SessionTriggers = new List<VOTrigger>();
			_userManager = userManager;
		}


		protected override void DeInitializeSelf() {
			base.IsInitializedSelf = false;
			if (_activeTriggers != null) {
				foreach (VOTrigger activeTrigger in _activeTriggers) {
					activeTrigger.OnFullfilled -= new TriggerConditionsFulfilled(TriggerFulfilled);
					activeTrigger.DeRegister();
				}
				_activeTriggers.Clear();
			}
		}

		protected override void InitializeSelf() {
			_activeTriggers = new List<VOTrigger>();
			// Skips triggers whose id is in the user's executed list.
			foreach (VOTrigger _trigger in _triggers) {
				if (_userManager.User.ExecutedTriggers.Contains((string)_trigger.Id)) {
					continue;
				}
				_activeTriggers.Add(_trigger);
			}
			// Iterates a copy because a trigger fulfilled during its own Register is removed from
			// _activeTriggers by TriggerFulfilled, which would break enumeration of the live list.
			foreach (VOTrigger list in _activeTriggers.ToList()) {
				list.OnFullfilled += new TriggerConditionsFulfilled(TriggerFulfilled);
				list.Register();
			}
			base.IsInitializedSelf = true;
		}

		/// <summary>
		/// Searches only active triggers and returns null when none matches.
		/// </summary>
		public VOTrigger GetTriggerById(string id) {
			return _activeTriggers.FirstOrDefault((VOTrigger each) => each.Id == id);
		}

		public void RemoveTrigger(VOTrigger trigger) {
			CleanTrigger(trigger);
			(new RemoveTriggerCommand(trigger)).Execute();
		}

		private void TriggerFulfilled(VOTrigger trigger) {
			// Blocked triggers are ignored and stay registered.
			if (trigger.Blocked) {
				return;
			}
			(new SetTriggerExecutedCommand(trigger)).Execute();
			if (!trigger.repeating) {
				CleanTrigger(trigger);
				SessionTriggers.Add(trigger);
			}
			else
			{
				trigger.ResetConditions();
			}
		}

		private void CleanTrigger(VOTrigger trigger) {
			trigger.OnFullfilled -= new TriggerConditionsFulfilled(TriggerFulfilled);
			trigger.DeRegister();
			_activeTriggers.Remove(trigger);
		}

		public ITemplateRequest GetRequest() {
			return new TemplateRequest<List<VOTrigger>>(new SetTemplate<List<VOTrigger>>(OnGetTriggersResult), "triggers", "getTriggers");
		}

		private void OnGetTriggersResult(List<VOTrigger> result, bool loadedFromCache) {
			_triggers = result;
		}
	}
}
