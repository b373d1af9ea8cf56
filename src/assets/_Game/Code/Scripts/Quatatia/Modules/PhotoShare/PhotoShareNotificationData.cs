using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.PhotoShare
{
    using UnityEngine;

    /// <summary>
    /// Carries the screenshot sprite, booster flag and help text to PhotoShareNotification, which
    /// is shown as an overlay.
    /// </summary>
    public class PhotoShareNotificationData : BaseNotificationData
    {
        public Sprite _sprite {get ;set;}

        public bool _booster {get; set;}

        public string _helpText { get; set; }

        public override WindowMode WindowMode
        {
            get { return global::WindowMode.ShowOverlay; }
        }
    }
}
