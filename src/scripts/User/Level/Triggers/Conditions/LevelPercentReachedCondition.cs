/*
 * Trigger condition that is met once the user is past a given level, or is at that level and has
 * earned at least Percent of the XP between it and the next level. Progress is binary: 1 or 0.
 * While the user is below the level it listens only for LevelUp, adding an XpChanged subscription
 * when that level is reached. Once the user is past the level, CalcProgress returns 1 without
 * looking at XP.
 */
using System.ComponentModel;

using GalsaNia.Quatatia.User.Level;
using GalsaNia.Quatatia.User.Messages;
using GalsaNia.Quatatia.Services;

using Newtonsoft.Json;

using System;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
	[Serializable]
	[Description("This condition is fulfilled if the user reached the given level + given percent xp for the next level.")]
	public class LevelPercentReachedCondition : VOCondition
	{
		[JsonProperty("level")]
		public int Level { get; set; }

		[JsonProperty("percent")]
		[Description("You can define a percent value (1-99) for generating this condition.")]
		[DefaultValue(50)]
		public int Percent { get; set; }

		[NonSerialized]
		private IUserLevelProvider _levelProvider;

		protected override int CalcProgress()
		{
			if (_levelProvider.Level.Level > Level)
			{
				return 1;
			}
			if (_levelProvider.Level.Level < Level)
			{
				return 0;
			}

			return CalcLevelPercentProgress();
		}

		protected override void DeInit()
		{
		}

		protected override void Init()
		{
			_levelProvider = GalsaNia.Core.Service.ServiceLocator.Instance.GetService<IUserLevelProvider>();

			// Subscribing to XpChanged alone is enough here: Grant publishes XpChanged after any
			// level-up, and the next refresh then hits the level-above branch.
			if (_levelProvider.Level.Level == Level)
			{
				Subscribe(_bus.Subscribe<XpChanged>(OnXpChanged));
			}
			else
			{
				Subscribe(_bus.Subscribe<LevelUp>(OnLevelUp));
			}
		}

		private void OnLevelUp(LevelUp msg)
		{
			RefreshProgress();
			if (_levelProvider.Level.Level == Level)
			{
				Subscribe(_bus.Subscribe<XpChanged>(OnXpChanged));
			}
		}

		private void OnXpChanged(XpChanged obj)
		{
			RefreshProgress();
		}

		private int CalcLevelPercentProgress()
		{
			// Example: level starts at 1000 XP, next at 2000, user has 1500: 500 / 1000 * 100 =
			// 50, so Percent 50 is met and Percent 51 is not.
			var missingCurrentXP = _levelProvider.Level.NextLevelXp - _levelProvider.Level.CurrentLevelXp;
			var actualCurrentXP = _levelProvider.Level.Xp - _levelProvider.Level.CurrentLevelXp;

			var actualPercent = (float)actualCurrentXP / (float)missingCurrentXP * 100f;

			// Casting a float seems to cut the numbers after the comma... so we need to be sure, we wont cast a 49.99999 into a 49.
			if (Math.Floor(actualPercent) >= Percent)
			{
				return 1;
			}
			return 0;
		}

		public override string GetProgressText()
		{
			return string.Empty;
		}

		public override string GetTaskText()
		{
			return string.Empty;
		}
	}
}
