/*
 * Trigger condition whose progress is simply the user's current level number, recomputed on each
 * LevelUp message. The level provider is taken from the global service locator in Init, before any
 * refresh can happen. Its progress text puts a localized label in front of the base text.
 */
using GalsaNia.Quatatia.User.Level;
using GalsaNia.Quatatia.User.Messages;
using GalsaNia.Quatatia.Services;

using System;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
	[Serializable]
	public class LevelReachedCondition : VOCondition, IGooglePlayCondition
	{
		[NonSerialized]
		private IUserLevelProvider _levelProvider;

		protected override int CalcProgress()
		{
			return _levelProvider.Level.Level;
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
			RefreshProgress();
		}

		public override string GetProgressText()
		{
			return Loca.Get("condition_level_reached_text") + " " + base.GetProgressText();
		}

		public override string GetTaskText()
		{
			return string.Empty;
		}
	}
}
