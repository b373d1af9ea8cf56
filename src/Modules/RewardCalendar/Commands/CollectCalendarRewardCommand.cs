/*
 * Command that grants the current calendar reward. It executes the reward action with an empty
 * context and records the action's parameters for the transfer payload. It then clears the
 * collectible flag on the calendar data it was given.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Triggers.Actions;

namespace GalsaNia.Quatatia.Modules.RewardCalendar
{
	public class CollectCalendarRewardCommand : AbstractCommand
	{
		private IAction _reward;
		private Dictionary<string, object> _actionParams;

		private VORewardCalendarData _calendarData;

		public CollectCalendarRewardCommand(VORewardCalendarData calendarData, IAction reward)
		{
			_calendarData = calendarData;
			_reward = reward;
		}

		public override string CommandName {
			get {
				return "collectCalendarReward";
			}
		}

		protected override void AddTransferData(Dictionary<string, object> data)
		{
			data.Add("action_params", _actionParams);
		}

		protected override void ExecuteCommand()
		{
			Dictionary<GlobalActionParam, object> actionContext = new Dictionary<GlobalActionParam, object>();
			_reward.Execute(actionContext);
			_actionParams = _reward.GetParams();
			// This is the same data object the manager holds, so views see the reward as taken
			// immediately.
			_calendarData.RewardCollectible = false;
		}
	}
}
