/*
 * Base for trigger conditions loaded from JSON. It stores progress as an absolute count offset by
 * an optional start baseline and raises progress, almost-fulfilled and fulfilled events. Register
 * must come before any progress update: it fetches the bus, creates the token list Subscribe
 * needs, calls Init, fixes StartCount and reads CalcProgress. IConditionConverter picks the
 * concrete subclass from the JSON "type" field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Helper;
using Newtonsoft.Json;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions {
	[Serializable]
	[JsonConverter(typeof(IConditionConverter))]
	public abstract class VOCondition : ICondition {
		[NonSerialized]
		protected IMessageBus _bus;
		[NonSerialized]
		private List<MessageSubscriptionToken> _tokens;
		[NonSerialized]
		private int _progress;

		public event ConditionFulfilled OnFullfilled;

		public event ConditionProgressChange OnProgressChanged;

		public event ConditionAlmostFulfilledChange OnAlmostFulfilledChanged;

		[JsonProperty("type")]
		[Browsable(false)]
		public string Type {
			get {
				return GetType().Name;
			}
			set {
			}
		}

		[JsonProperty("target")]
        [Description("The target amount the condition needs to reach.")]
		public int Target { get; set; }

        [JsonProperty("calc_start_count")]
        [Description("If set to true the progress when the condition is activated gets internally added to the target amount.")] 
        public virtual bool CalcStartCount { get; set; }

		[JsonProperty("start_count")]
		[Browsable(false)]
		public int StartCount = -1;

		[JsonProperty("not_condition")]
		public bool NotCondition { get; set; }

		[Browsable(false)]
		[JsonIgnore]
		public bool Fulfilled {
			get;
			private set;
		}

		[Browsable(false)]
		[JsonIgnore]
		public bool AlmostFulfilled {
			get;
			private set;
		}

		[Browsable(false)]
		[JsonIgnore]
		public virtual int Progress {
			get {
				return _progress - Math.Max(StartCount, 0);
			}
			set {
				value += Math.Max(StartCount, 0);
				// Fires only for a real change where the old or new absolute value is below Target
				// + StartCount, so growth past the target raises no event.
				bool flag = (value == _progress ? false : _progress < Target + StartCount || value < Target + StartCount);
				_progress = value;
				if (flag && OnProgressChanged != null) {
					OnProgressChanged(this);
				}
				Evaluate();
			}
		}

		protected VOCondition() {
		}

		[Browsable(false)]
		public virtual string GetProgressText() {
			return GetTaskText() + " " + GetProgressNumberText();
		}

		protected string GetProgressNumberText() {
			// The shown current value is clamped to 0..Target, so progress 12 of 10 shows 10.
			return Loca.Get("simple_progress_text", "current", Math.Min(Math.Max(0, Progress), Target).ToString(), "target", Target.ToString());
		}

		[Browsable(false)]
		public abstract string GetTaskText();

		/// <summary>
		/// A Target of 0 is rewritten to 1, and NotCondition inverts the test. Fulfilled events
		/// fire only on the transition, and a later drop clears Fulfilled without any event.
		/// </summary>
		private bool Evaluate() {
			if (Target == 0) {
				Target = 1;
			}
			bool flag = _progress >= Target + StartCount;
			if (flag != NotCondition) {
				if (!Fulfilled) {
					Fulfilled = true;
					AlmostFulfilled = false;
					if (OnAlmostFulfilledChanged != null) {
						// Sent even if AlmostFulfilled was already false.
						OnAlmostFulfilledChanged(-1);
					}
					if (OnFullfilled != null) {
						OnFullfilled(this);
					}
				}
				return true;
			}
			Fulfilled = false;
			// Truncated 90 percent of Target, compared with relative progress: Target 10 gives 9,
			// and Target 1 gives 0, which disables the almost state.
			int almostTarget = (int)(Target * 0.9);
			bool progress = (almostTarget <= 0 ? false : Progress >= almostTarget);
			if (AlmostFulfilled && !progress) {
				AlmostFulfilled = false;
				if (OnAlmostFulfilledChanged != null) {
					OnAlmostFulfilledChanged(-1);
				}
			} else if (!AlmostFulfilled && progress) {
				AlmostFulfilled = true;
				if (OnAlmostFulfilledChanged != null) {
					OnAlmostFulfilledChanged(1);
				}
			}
			return false;
		}

		public void Register() {
			_bus = ServiceLocator.Instance.GetService<IMessageBus>();
			_tokens = new List<MessageSubscriptionToken>();
			Init();
			// Without CalcStartCount the baseline is 0; with it, a loaded start_count is kept and
			// only -1 leads to InitStartCount.
			if (!CalcStartCount) {
				StartCount = 0;
			} else if (StartCount == -1) {
				InitStartCount();
			}
			RefreshProgress();
		}

        protected void RefreshProgress()
        {
            // Subtracting the baseline cancels the setter's addition, so _progress ends up equal
            // to CalcProgress().
            Progress = CalcProgress() - Math.Max(StartCount, 0);
        }

		protected abstract void Init();

		protected abstract int CalcProgress();

		protected virtual void DeInit() {
		}

		protected virtual void InitStartCount() {
			StartCount = CalcProgress();
		}

		public void DeRegister() {
			DeInit();
			// _tokens is null if Register was never called.
			if (_tokens != null) {
				_tokens.ForEach((MessageSubscriptionToken action) => action.Dispose());
				_tokens.Clear();
			}
		}

		/// <summary>
		/// Only valid after Register has created _tokens; subclasses call it from Init.
		/// </summary>
		protected void Subscribe(MessageSubscriptionToken token) {
			_tokens.Add(token);
		}

		public virtual void CleanUp() {
		}

		public Dictionary<string, object> GetParams() {
			Dictionary<string, object> strs = new Dictionary<string, object>();
			AddParams(strs);
			return strs;
		}

		protected virtual void AddParams(Dictionary<string, object> backendParams) {
		}

		public override string ToString() {
			return string.Concat(new string[] { Type, ":Progress:", Progress.ToString(), "/", Target.ToString(), (Fulfilled ? " fulfilled" : " open") });
		}
	}

    class IConditionConverter : JsonCreationConverter<ICondition> {
    protected override ICondition Create(Type objectType,
      Newtonsoft.Json.Linq.JObject jObject) {

      // The name is not assembly-qualified, so Type.GetType searches only the calling assembly and
      // mscorlib; it returns null otherwise, which leads to the NotImplementedException below.
      Type t = Type.GetType("GalsaNia.Quatatia.Modules.Triggers.Conditions." + jObject["type"].ToString());
      if (t == null)
        throw new NotImplementedException("GalsaNia.Quatatia.Modules.Triggers.Conditions." + jObject["type"].ToString() + " is not implemented");
      return (ICondition)Activator.CreateInstance(t);
    }
  }
}
