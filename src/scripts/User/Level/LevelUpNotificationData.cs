using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.User.Level
{
	/// <summary>
	/// Data for LevelUpNotification. It is shown as an overlay at normal priority.
	/// </summary>
	public class LevelUpNotificationData : BaseNotificationData
	{
		public string Username { get; set; }
		public override PopupFlag DefaultPopupsFlags { get { return PopupFlag.Default; } }
		public override PopupPriority Priority { get { return PopupPriority.PRIORITY_NORMAL; } }

		/// <summary>
		/// When true, the upcoming level is shown with MissingXP, and no effects or actions are
		/// played.
		/// </summary>
		public bool Preview;
		public VOLevelTemplate NewLevel { get; set; }

		/// <summary>
		/// Differently to other notifications, the missing XP are only set,
		/// when we only want to visualize the notification, not that we are actually here and will have it.
		/// </summary>
		public long MissingXP;

		public override WindowMode WindowMode => WindowMode.ShowOverlay;
	}
}
