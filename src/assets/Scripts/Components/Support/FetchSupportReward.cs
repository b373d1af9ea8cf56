/*
 * Command that claims a support reward. It shows a popup for the reward, runs each of the reward's
 * actions, and records each action's parameters. The reward id and the collected parameters go
 * into the transfer data.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Support
{
	public class FetchSupportReward : AbstractCommand
	{
		VOSupportReward _reward;
		List<Dictionary<string, object>> _actionParams;
		public FetchSupportReward(VOSupportReward reward)
		{
			_reward = reward;
			// The list is handed to the transfer data as the same instance, so parameters added
			// during execution are present whenever it is read afterwards.
			_actionParams = new List<Dictionary<string, object>>();
		}

		public override string CommandName
		{
			get { return "fetchSupportReward"; }
		}

		protected override void AddTransferData(Dictionary<string, object> data)
		{
			data.Add("support_reward_id", _reward.Id);
			data.Add("action_params", _actionParams);
		}		

		protected override void ExecuteCommand()
		{
			var nData = new ReceivedSupportRewardNotificationData();
			nData.SupportReward = _reward;
			nData.Title = Loca.Get("popup_support_reward_received_title");
			nData.Content = Loca.Get("popup_support_reward_received_content");
			
			var actionConfig = new NotificationConfig(typeof(ReceivedSupportRewardNotification),
				new NotificationButton[]
				{
					new NotificationButton(Loca.Get("alert_button_ok"), null, NotificationButtonType.Standard),
				}, nData);
			
			// The popup is published before any action runs.
			_messageBus.Publish(new ShowPopupMessage(this, actionConfig));

			
			// One context is shared by all actions in order, so later actions see what earlier
			// ones put in it.
			var context = new Dictionary<GlobalActionParam, object>();
			// With no actions, nothing runs and the parameter list stays empty.
			if(_reward.Actions != null)
			{
				foreach (IAction action in _reward.Actions)
				{
					action.Execute(context);
					_actionParams.Add(action.GetParams());
				}
			}

			
		}
	}
}
