/*
 * Serializable trigger definition read from JSON, with an id, actions, conditions and a repeating
 * flag. It hands its conditions to ConditionValidator, and when the base reports all of them
 * fulfilled it raises OnFullfilled with itself.
 */
using System;
using static GalsaNia.Core.WebServices.RemoteServices;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Triggers.Conditions;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Triggers {
	 [Serializable]
	public class VOTrigger : ConditionValidator {
		[NonSerialized]
		private TriggerConditionsFulfilled _onFullfilled;

        [JsonProperty("_id")]
		public MongoId Id { get; set; }

		public VOAction[] actions { get; set; }

        [JsonProperty("conditions")]
		public VOCondition[] Conditions { get; set; }

        public bool repeating { get; set; }

		/// <summary>
		/// Handlers go to the [NonSerialized] backing delegate, which keeps subscribers out of the
		/// serialized state.
		/// </summary>
		public event TriggerConditionsFulfilled OnFullfilled {
			add {
				_onFullfilled += value;
			}
			remove {
				_onFullfilled -= value;
			}
		}

		public bool Blocked {
			get;
			set;
		}

		public VOTrigger() {
		}

		protected override ICondition[] GetConditions() {
			return Conditions;
		}

		protected override void OnAllConditionsFulfilled() {
			if (_onFullfilled != null) {
				_onFullfilled(this);
			}
		}

		public override string ToString() {
			return Converter.SerializeObject(this);
		}
	}
}
