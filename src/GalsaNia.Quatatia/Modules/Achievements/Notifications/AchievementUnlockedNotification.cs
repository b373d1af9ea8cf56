/*
 * Popup shown when an achievement level is unlocked. Init fills in the achievement name, the first
 * condition of that level and its visualizable reward actions sorted by SortValue. Close first
 * plays each listed action's execute effect at its screen position and then closes after a short
 * pause.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using GalsaNia.Quatatia.Modules.Triggers.Conditions;
using GalsaNia.Quatatia.Services;
using System.Collections;
using System.Linq;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Achievements.Notifications
{
	public class AchievementUnlockedNotification : AbstractNotification<AchievementUnlockedNotificationData>
	{
		public Text PopupTitle;
		public Text AchievementName;
		public ConditionViewModel Condition;
		public ListConfig ActionList;

		ListProvider<IVisualizableAction, ActionViewModel> _actionListProvider;

		bool _closing;

		protected override void ProcessData (AchievementUnlockedNotificationData data)
		{
			PopupTitle.text = Loca.Get("popup_title_achievement_unlocked");
		}

		protected override void Init ()
		{
			// The provider is built once and reused when the popup is shown again.
			if (_actionListProvider == null && ActionList != null)
			{
				_actionListProvider = new ListProvider<IVisualizableAction, ActionViewModel>(ActionList)
				{
					UpdateDelegate = UpdateAction	
				};
			}

			AchievementUnlockedNotificationData data = GetData() as AchievementUnlockedNotificationData;
			// Only actions implementing IVisualizableAction are listed; other actions of the level
			// are left out.
			_actionListProvider.UpdateData(data.Achievement.Template.AchievementLevels[data.Level].Actions
					.Where(e => e is IVisualizableAction)
					.Cast<IVisualizableAction>()
					.OrderBy(e => e.SortValue));

			// Shows only the first condition of the unlocked level.
			Condition.SetData(data.Achievement.ConditionsByLevel[data.Level][0]);

			AchievementName.text = data.Achievement.GetTitleForAchievmentLevel(data.Level);

			// Reset on every Init so a reused popup can close again.
			_closing = false;
		}
		
		void UpdateAction (ActionViewModel comp, IVisualizableAction data)
		{
			comp.Action = data;
		}

		public override void Close ()
		{
			// Repeated Close calls while the closing coroutine runs are ignored.
			if (!_closing)
			{
				_closing = true;
				StartCoroutine(ShowActionsAndClose());
			}
		}

		IEnumerator ShowActionsAndClose()
		{
			foreach (ActionViewModel action in _actionListProvider.Components)
			{
				if (action.Action != null && action.Action.PlayExecuteEffect(WorldGUIUtils.ScaledToScreen(action.transform.position, "UI_Ingame")))
				{
					// Waits 0.2 s only after actions whose effect actually played; e.g. three
					// played effects add 0.6 s before the final 0.25 s pause.
					yield return new UnityEngine.WaitForSeconds(0.2f);
				}
			}

			yield return new UnityEngine.WaitForSeconds(0.25f);

			base.Close();
		}
	}
}
