/*
 * Supplies the advisor's context menu: the menu type, the buttons it shows, and how the advisor
 * reacts while the menu is open. The buttons open the system log, tip and task windows as
 * overlays. A calendar popup button is added only when the reward calendar has a current month.
 * Opening cancels the agent's current job and queues a look-up visual state, then makes the agent
 * wait and face the camera. Closing cancels again and restores the default state. Owner must be an
 * entity with an AgentModule before these callbacks run.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Agents.Jobs;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.RewardCalendar;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Modules.Systemlog.Scripts;
using GalsaNia.Quatatia.Modules.Tasks.Scripts;
using GalsaNia.Quatatia.Modules.Tips.Scripts;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Services;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Hints
{
	public class AdvisorModule : Core.Game.Entities.IGameEntityModule, IContextMenuButtonProvider, IContextMenuProvider, IContextMenuVisibilityHandler
	{
		private Core.Messages.IMessageBus _messageBus;
		private IRewardCalendarManager _rewardCalendar;

		public bool AvoidContextMenuWhenHandled
		{
			get { return false; }
		}

		public AdvisorModule(Core.Messages.IMessageBus bus, IRewardCalendarManager rewardCalendar)
		{
			_messageBus = bus;
			_rewardCalendar = rewardCalendar;
		}

		public System.Type ContextMenu
		{
			get { return typeof(AdvisorContextMenu); }
		}

		public Core.Game.Entities.GameEntity Owner { get; set; }

		/// <summary>
		/// This is an iterator, so the calendar check runs each time the buttons are enumerated,
		/// not when the module is built. It yields four configs, or three when GetCurrentMonth
		/// returns null.
		/// </summary>
		public IEnumerable<ContextMenuButtonConfig> GetButtonConfig()
		{
			var config = new ContextMenuButtonConfig();
			config.Icon = "icon_systemlog";
			config.ToolTip = Loca.Get("advisor_context_tt_systemlog");
			config.CloseOnClick = true;
			config.ClickDelegate = GotoSystemLog;
			yield return config;
			// A new config object is created for each button, so an earlier config that has
			// already been yielded is not changed afterwards.
			config = new ContextMenuButtonConfig();
			config.Icon = "icon_faq";
			config.ToolTip = Loca.Get("advisor_context_tt_faq");
			config.CloseOnClick = true;
			config.ClickDelegate = GotoFaq;
			yield return config;
			config = new ContextMenuButtonConfig();
			config.Icon = "icon_quests";
			config.ToolTip = Loca.Get("advisor_context_tt_quests");
			config.CloseOnClick = true;
			config.ClickDelegate = GotoQuests;
			yield return config;
			if (_rewardCalendar.GetCurrentMonth() != null)
			{
				config = new ContextMenuButtonConfig();
				config.Icon = "calendar";
				config.ToolTip = Loca.Get("advisor_context_tt_calendar");
				config.CloseOnClick = true;
				config.ClickDelegate = GotoCalendar;
				yield return config;
			}
		}

		private void GotoQuests(ContextMenuButton button)
		{
			_messageBus.Publish(new Navigate(this, typeof(TaskWindow), NavigateAction.Show, WindowMode.ShowOverlay));
		}

		private void GotoFaq(ContextMenuButton button)
		{
			_messageBus.Publish(new Navigate(this, typeof(TipWindow), NavigateAction.Show, WindowMode.ShowOverlay));
		}

		private void GotoSystemLog(ContextMenuButton button)
		{
			_messageBus.Publish(new Navigate(this, typeof(SystemlogWindow), NavigateAction.Show, WindowMode.ShowOverlay));
		}

		private void GotoCalendar(ContextMenuButton button)
		{
			// The empty button array gives the calendar popup no notification buttons.
			var config = new NotificationConfig(typeof(RewardCalendarNotification),
				new NotificationButton[0], new RewardCalendarNotificationData());
			_messageBus.Publish(new ShowPopupMessage(this, config));
		}

		public void OnContextMenuPreOpen()
		{
			var agentModule = Owner.GetModule<AgentModule>();
			agentModule.CancelCurrentJob();
			agentModule.AddBehaviourJob(new ChangeVisualStateJob("lookUp"));
		}

		public void OnContextMenuOpened()
		{
			Owner.GetModule<AgentModule>().WaitForInteraction();
			//rotate the agent to the camera
			Vector3 pos = Camera.main.transform.position;
			// With y zeroed, LookAt aims at the point on the ground below the camera rather than
			// at the camera itself.
			pos.y = 0;
			(Owner.Renderer as MeshRenderModule).PrefabInstance.transform.LookAt(pos);
		}

		public void OnContextMenuClosed()
		{
			var agentModule = Owner.GetModule<AgentModule>();
			// Cancels the job that is running before queueing the return to the default visual
			// state.
			agentModule.CancelCurrentJob();
			agentModule.AddBehaviourJob(new ChangeVisualStateJob("default"));
		}
	}
}
