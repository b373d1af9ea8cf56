/*
 * Notification that copies its data's text into an optional Text field and schedules its own
 * Close, called by name, three seconds after Init.
 */
using UnityEngine.UI;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.ToolTips;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Visitors.Scripts
{
	public class NewVisitorNotification : AbstractNotification<NewVisitorNotificationData>
	{
		public Text Content;

		protected override void ProcessData(NewVisitorNotificationData data)
		{
			if (Content != null)
				Content.text = data.Content;
		}

		protected override void Init()
		{
			base.Init();
			Invoke("Close", 3f);
		}
    }
}
