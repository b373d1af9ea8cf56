/*
 * Describes an error notification that always uses error priority, shows as an overlay with a
 * fixed set of popup flags, and carries an optional icon name and a close callback.
 */
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.Error
{
	public class ErrorNotificationData : BaseNotificationData 
	{
        public override PopupPriority Priority
        {
            get { return PopupPriority.PRIORITY_ERROR; }
        }

		public NotificationButton.NotificationDelegate OnClose {get;set;}

        public string Icon { get; set; }
        public int FixedImageHeight { get; set; }
        public float FixedImageAspect { get; set; }

        public override WindowMode WindowMode 
        {
            get { return WindowMode.ShowOverlay; }
        }

        public override PopupFlag  DefaultPopupsFlags
        {
            get { return PopupFlag.HideEveryWhere | PopupFlag.ForeignPark | PopupFlag.LoadingScreen | PopupFlag.NotDefaultInputMode; }
        }

		/// <summary>
		/// Any two instances of this exact type count as equal, whatever their title, content or
		/// icon; other must not be null, since GetType is called on it.
		/// </summary>
		public override bool Equals (INotificationData other)
		{
			return GetType() == other.GetType();
		}
	}
}
