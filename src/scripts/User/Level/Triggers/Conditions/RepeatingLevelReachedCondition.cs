/*
 * Trigger condition that fires on level-ups landing on a repeating step from StartLevel up to an
 * optional MaxLevel. CalcProgress always reports 0, so the condition is met only when OnLevelUp
 * sets Progress to 1 directly.
 */
using GalsaNia.Quatatia.User.Level;
using GalsaNia.Quatatia.User.Messages;
using GalsaNia.Quatatia.Services;

using Newtonsoft.Json;

using System;
using System.ComponentModel;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
	[Serializable]
	public class RepeatingLevelReachedCondition : VOCondition
	{
		[JsonProperty("calc_start_count")]
		[Browsable(false)]
		public override bool CalcStartCount { get; set; }

		[JsonProperty("start_level")]
		public int StartLevel { get; set; }
		
		[JsonProperty("level_repeat_steps")]
		public int RepeatSteps { get; set; }

		[JsonProperty("max_level")]
		public int MaxLevel { get; set; }

		[NonSerialized]
		private IUserLevelProvider _levelProvider;

		protected override int CalcProgress()
		{
			return 0;
		}

		protected override void DeInit()
		{
		}

		protected override void Init()
		{
			_levelProvider = GalsaNia.Core.Service.ServiceLocator.Instance.GetService<IUserLevelProvider>();
			Subscribe(_bus.Subscribe<LevelUp>(OnLevelUp));
		}

		private void OnLevelUp(LevelUp msg)
		{
			// Example: StartLevel 10, RepeatSteps 5, MaxLevel 30 fires at levels 10, 15, 20, 25
			// and 30, but not at 12 or 35; MaxLevel 0 or below removes the upper bound.
			if (msg.NewLevel.Level >= StartLevel)
			{
				if (MaxLevel <= 0 || msg.NewLevel.Level <= MaxLevel)
				{
					if ((msg.NewLevel.Level - StartLevel) % RepeatSteps == 0)
					{
						Progress = 1;
					}
				}
			}
		}

		public override string GetTaskText()
		{
			return Loca.Get("condition_repeats_x_level_text");
		}
	}
}
