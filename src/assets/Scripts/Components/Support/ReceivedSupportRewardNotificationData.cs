/*
 * Popup data carrying the support reward, shown as an overlay with normal priority.
 */
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.Support
{
	public class ReceivedSupportRewardNotificationData : BaseNotificationData
	{
		public VOSupportReward SupportReward { get; set; }
		public override PopupPriority Priority { get { return PopupPriority.PRIORITY_NORMAL; } }

		public override WindowMode WindowMode
		{
			get { return WindowMode.ShowOverlay; }
		}
	}
}
