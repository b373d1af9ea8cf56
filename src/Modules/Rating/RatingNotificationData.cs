/*
 * Payload type for the rating popup, which is shown as an overlay window.
 */
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.Rating
{
	public class RatingNotificationData : BaseNotificationData
	{
		public override WindowMode WindowMode {
			get {
				return WindowMode.ShowOverlay;
			}
		}
	}
}
