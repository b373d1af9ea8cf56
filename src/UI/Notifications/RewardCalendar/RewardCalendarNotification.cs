/*
 * Popup showing the current month's rewards along with login progress. Init builds the list
 * provider once and refreshes it. The list holds the rewards in reverse order, and each cell is
 * told whether it is collected or is today. CollectReward asks the manager to collect, plays a
 * collect effect from today's cell toward the matching display widget, and closes after 1.5
 * seconds. Closing while a reward is still collectible collects it first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Popularity;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using GalsaNia.Scripts.UI;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User.Scripts;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.RewardCalendar
{
	public class RewardCalendarNotification : AbstractNotification<RewardCalendarNotificationData>
	{
		public Text Title;
		public ListConfig RewardList;
		public ButtonWithGraphic RedeemButton;
		public ButtonWithGraphic OkButton;
		public HintViewModel Hint;

		private IRewardCalendarManager _calendarManager;
		private ListProvider<IVisualizableAction, RewardCalendarActionViewModel> _listProvider;

		protected override void registerServices()
		{
			base.registerServices();
			// The manager is resolved here, before Init and LateInit read it.
			_calendarManager = _serviceLocator.GetService<IRewardCalendarManager>();
		}

		protected override void ProcessData(RewardCalendarNotificationData data)
		{

		}

		protected override void Init()
		{
			base.Init();
			if (_listProvider == null) {
				_listProvider = new ListProvider<IVisualizableAction, RewardCalendarActionViewModel>(RewardList);
				// The index-aware delegate lets UpdateData convert a list position back into a day
				// number.
				_listProvider.UpdateWithIndexDelegate = UpdateData;
			}
			Refresh();
		}

		protected override void LateInit()
		{
			base.LateInit();
			// The hint names the month's default reward, which the manager hands out for days
			// beyond the list.
			IRewardCalendarTemplate template = _calendarManager.GetCurrentMonth();
			Hint.Config = new HintConfig(
				"reward_advisor",
				Loca.Get("advisor_reward_calendar_text", "reward", template.DefaultReward.GetAmountWithName())
			);
			Hint.Refresh();
		}

		private void UpdateData(RewardCalendarActionViewModel comp, IVisualizableAction data, int index)
		{
			// Day = 25 - index. With LoginDays 3 and the reward open, day 3 is active and
			// uncollected while days 1 and 2 are collected. After collecting, day 3 also counts as
			// collected.
			comp.SetData(data,
				(!_calendarManager.CalendarData.RewardCollectible && _calendarManager.CalendarData.LoginDays >= 25 - index) ||
				(_calendarManager.CalendarData.RewardCollectible && _calendarManager.CalendarData.LoginDays > 25 - index),
				(_calendarManager.CalendarData.LoginDays == 25 - index)
			);
		}

		private void Refresh()
		{
			IRewardCalendarTemplate template = _calendarManager.GetCurrentMonth();

			// Because the order is reversed, list index 0 shows the template's last reward.
			_listProvider.UpdateData(template.Rewards.Reverse());
			if (Title != null) {
				Title.text = Loca.Get("reward_calendar_title", "month", template.GetMonthName());
			}
			if (RedeemButton != null) {
				// The redeem and OK buttons are exclusive, chosen by whether a reward is waiting.
				RedeemButton.gameObject.SetActive(_calendarManager.CalendarData.RewardCollectible);
			}
			if (OkButton != null) {
				OkButton.gameObject.SetActive(!_calendarManager.CalendarData.RewardCollectible);
			}

		}

		public void CollectReward()
		{
			_calendarManager.Collect();
			// Only today's cell plays the collect effect and sends its icon flying.
			foreach (RewardCalendarActionViewModel listElem in _listProvider.Components) {
				if (listElem.IsActiveDay) {
					listElem.ActiveDayCollectEffect.gameObject.SetActive(true);
					MoveSpriteVisualEffect effect = new CollectEffect(
						listElem.Reward.Icon.sprite,
						listElem.transform.position,
						GetDropLocation(listElem),
						1,
						true
					);
					_bus.Publish(new EffectMessage(this, effect));
				}
			}
			// Refresh runs after Collect, so the cells and buttons show the new collectible state.
			StartCoroutine(CloseDelayed());
			Refresh();
		}

		public override void Close()
		{
			// A pending reward is collected before the popup closes.
			if (_calendarManager.CalendarData.RewardCollectible) {
				CollectReward();
			}
			base.Close();
		}

		public Vector3 GetDropLocation(RewardCalendarActionViewModel vm)
		{
			switch (vm.Reward.Action.SortValue) {
			case ActionSortValue.Balance:
				return BalanceWidget.Instance.DEFAULT_DROP_LOCATION;
			case ActionSortValue.Xp:
				return LevelBar.Instance.XP_DROP_LOCATION;
			case ActionSortValue.Products:
				return MenuButtons.Instance.WAREHOUSE_DROP_LOCATION;
			case ActionSortValue.Follower:
				return PopularityWidget.Instance.POP_DROP_LOCATION;
			default:
				// Unlisted reward kinds fly to the world origin.
				return Vector3.zero;
			}
		}

		public IEnumerator CloseDelayed()
		{
			// Gives the collect effect time to play before closing.
			yield return new WaitForSeconds(1.5f);
			Close();
		}
	}
}
