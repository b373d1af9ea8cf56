using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.RewardCalendar
{
	public class RewardCalendarNotificationData : BaseNotificationData
	{

		/// <summary>
		/// The reward calendar popup always opens as an overlay window.
		/// </summary>
		public override WindowMode WindowMode {
			get {
				return WindowMode.ShowOverlay;
			}
		}
	}
}
