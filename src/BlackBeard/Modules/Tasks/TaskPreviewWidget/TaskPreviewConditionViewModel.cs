/*
 * List row for one preview condition; the connection image shows only when a condition is set and
 * a later open condition follows.
 */
using GalsaNia.Quatatia.Modules.Triggers.Conditions;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Tasks.Scripts
{
	public class TaskPreviewConditionViewModel : ConditionViewModel
	{
		public Image Connection;

		public void SetPreviewData(ICondition condition, bool showClock, bool showConnection)
		{
			SetData(condition, showClock, false, true);
			Connection.gameObject.SetActive(condition != null && showConnection);
		}
	}
}
