/*
 * Popup for a received support reward: it fills title and content from the data and shows the
 * reward's actions in a paged list. The list provider is created on first use and reused on later
 * calls.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Support
{
	public class ReceivedSupportRewardNotification : AbstractNotification<ReceivedSupportRewardNotificationData>
	{
		public Text Title;
		public Text Text;
		
		public ListConfig PagedListConfig;
		private ListProvider<IVisualizableAction, ActionViewModel> _pagedListContentProvider;
		
		protected override void ProcessData(ReceivedSupportRewardNotificationData data)
		{
 			Title.text = data.Title;
			Text.text = data.Content;
			
			// Created only once, so repeated ProcessData calls refill the same list.
			_pagedListContentProvider = _pagedListContentProvider ?? new ListProvider<IVisualizableAction, ActionViewModel>(PagedListConfig) { UpdateDelegate = UpdateAction };
			var actions = new List<IVisualizableAction>();
			if(data.SupportReward.Actions != null)
			{
				// Cast throws InvalidCastException if any action does not implement
				// IVisualizableAction.
				actions.AddRange(data.SupportReward.Actions.Cast<IVisualizableAction>());
			}
			// Without actions an empty list is passed, clearing earlier entries.
			_pagedListContentProvider.UpdateData(actions);
		}

		protected override void Init()
		{
			base.Init();
		}


		private void UpdateAction(ActionViewModel vm, IVisualizableAction data)
		{
			vm.Action = data;
		}

		private void ResetAction(ActionViewModel vm)
		{
			vm.Action = null;
		}
	}
}
