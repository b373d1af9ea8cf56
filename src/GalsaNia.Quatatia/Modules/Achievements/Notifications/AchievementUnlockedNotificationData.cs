/*
 * Payload for the unlock popup: the achievement task and the index of the unlocked level, shown at
 * normal priority as an overlay.
 */
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.Achievements.Notifications
{
	public class AchievementUnlockedNotificationData : BaseNotificationData
	{
		public AchievementTask Achievement { get; set; }
		public int Level { get; set; }

		public override PopupPriority Priority
		{
			get
			{
				return PopupPriority.PRIORITY_NORMAL;
			}
		}

		public override WindowMode WindowMode
		{
			get
			{
				return WindowMode.ShowOverlay;
			}
		}
	}
}
