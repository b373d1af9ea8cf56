/*
 * Keeps the player's calendar state and the monthly templates, and opens the calendar popup when a
 * reward is waiting. Calendar data arrives with the user data message. It is updated in place when
 * a park simulation reports that the calendar advanced. Templates arrive through the template
 * request this class provides. Collect looks up the reward for the current login day and runs a
 * CollectCalendarRewardCommand, which clears the collectible flag on the same data object.
 */
using GalsaNia.Core.Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.User.Messages;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Core.Application;
using GalsaNia.Quatatia.Modules.Templates;
using GalsaNia.Quatatia.Modules.Notifications.Preview;

namespace GalsaNia.Quatatia.Modules.RewardCalendar
{
	public class RewardCalendarManager : InitializableService, ITemplateRequester, IRewardCalendarManager, IPopupPreviewHandler
	{
		private VORewardCalendarData _rewardData;
		private IEnumerable<VORewardCalendarTemplate> _templates;
		private IPopupPreviewManager _previews;

		public RewardCalendarManager(IMessageBus bus, IPopupPreviewManager previews) : base(bus)
		{
			_previews = previews;
			_previews.RegisterPreviewHandler(this);
			// Subscribed in the constructor rather than in InitializeSelf, and not registered for
			// cleanup.
			_bus.Subscribe<UserDataReceivedMessage>(OnUserReceived);
		}

		public IRewardCalendarData CalendarData {
			get {
				return _rewardData;
			}
		}

		protected override void InitializeSelf()
		{
			// This subscription is added for cleanup, unlike the user data one.
			AddSubscribtionForCleanup(_bus.Subscribe<ParkBackendSimulationMessage>(OnParkSimulation));
			IsInitializedSelf = true;
		}

		protected override void DeInitializeSelf()
		{
		}

		public void Collect()
		{
			// Nothing happens if the reward was already taken or if no template matches the month.
			if (!_rewardData.RewardCollectible) {
				return;
			}
			Triggers.Actions.IAction reward = GetReward(_rewardData.LoginDays);
			if (reward == null) {
				return;
			}
			var command = new CollectCalendarRewardCommand(_rewardData, reward);
			command.Execute();
		}

		public IRewardCalendarTemplate GetCurrentMonth()
		{
			return GetTemplate(_rewardData.Month);
		}

		private Triggers.Actions.IAction GetReward(int day, int month = -1)
		{
			// The default of -1 means the current month from the calendar data.
			if (month == -1) {
				month = _rewardData.Month;
			}
			VORewardCalendarTemplate templateMonth = GetTemplate(month);
			if (templateMonth == null) {
				return null;
			}
			// Days past the end of the list get the default reward. With 20 rewards, day 21
			// returns DefaultReward and day 20 returns Rewards[19].
			if (templateMonth.Rewards.Count() < day) {
				return templateMonth.DefaultReward;
			}
			return templateMonth.Rewards[day - 1];
		}

		private VORewardCalendarTemplate GetTemplate(int month)
		{
			// Null until the template response has arrived, so every lookup then yields no reward.
			if (_templates == null) {
				return null;
			}
			return _templates.FirstOrDefault(t => t.Month == month);
		}

		private void OnUserReceived(UserDataReceivedMessage msg)
		{
			_rewardData = msg.UserData.RewardCalendar;
			ShowPopup();
		}

		private void OnParkSimulation(ParkBackendSimulationMessage msg)
		{
			if (msg.Simulation.CalendarAdvanced) {
				// Mutates the existing object instead of replacing it, so holders of CalendarData
				// see the new values.
				_rewardData.LoginDays = msg.Simulation.CalendarData.LoginDays;
				_rewardData.Month = msg.Simulation.CalendarData.Month;
				_rewardData.RewardCollectible = true;
				ShowPopup();
			}
		}

		private void ShowPopup()
		{
			// Skipped until user data arrives, and when the reward was already collected.
			if ((_rewardData != null) && (_rewardData.RewardCollectible)) {
				NotificationConfig notificationConfig = new NotificationConfig(typeof(RewardCalendarNotification), new NotificationButton[0], new RewardCalendarNotificationData());
				_bus.Publish(new ShowPopupMessage(this, notificationConfig));
			}
		}
		public ITemplateRequest GetRequest()
		{
			return new TemplateRequest<GetRewardCalendarTemplatesResponse>(
				OnGetRewardTemplatesResult,
				"user",
				"getCalendarRewardTemplates");
		}

		private void OnGetRewardTemplatesResult(GetRewardCalendarTemplatesResponse result, bool loadedFromCache)
		{
			// Replaces any earlier templates, whether they came from the cache or a fresh load.
			_templates = result.Templates;
		}

		public IEnumerable<IPopupPreview> GetPreviews()
		{
            // No previews are offered.
            yield break;
		}


	}
}
