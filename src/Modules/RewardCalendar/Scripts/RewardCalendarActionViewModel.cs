/*
 * One day cell in the calendar list. SetData stores the reward, the collected flag and the
 * active-day flag, then Refresh applies them. A cell without a reward is hidden entirely.
 * Otherwise the cell toggles the collected markers and the active-day highlights. Each optional
 * reference is checked for null first.
 */
using System;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.RewardCalendar
{
	public class RewardCalendarActionViewModel : ViewModelBehavior
	{
		public ActionViewModel Reward;
		[Tooltip("These transform will get displayed when the reward has been collected (hidden otherwise).")]
		public Transform[] Collected;
		public Transform ActiveDay;
		public Transform ActiveDayOverlay;
		public Transform ActiveDayCollectEffect;

		private IVisualizableAction _action;

		private bool _collected;
		private bool _activeDay;

		public bool IsActiveDay {
			get {
				return _activeDay;
			}
		}

		public void SetData(IVisualizableAction action, bool collected, bool activeDay)
		{
			_action = action;
			_collected = collected;
			_activeDay = activeDay;
			Refresh();
		}

		private void Refresh()
		{
			// With no reward the cell is deactivated, and the flags are left unapplied.
			if (_action == null) {
				gameObject.SetActive(false);
				return;
			}
			gameObject.SetActive(true);
			if (Reward != null) {
				Reward.Action = _action;
			}
			if (Collected != null) {
				foreach (Transform trans in Collected) {
					trans.gameObject.SetActive(_collected);	
				}
			}
			if (ActiveDay != null) {
				// The highlight is shown only for the active day while its reward is still
				// uncollected.
				ActiveDay.gameObject.SetActive(_activeDay && !_collected);
			}
			if (ActiveDayOverlay != null) {
				ActiveDayOverlay.gameObject.SetActive(_activeDay && !_collected);
			}
		}

	}
}
