/*
 * A preview record whose values can only be set by its constructors. There are three: a plain one,
 * one with a countdown (DeltaTime, TimeIcon, AutoClose) and one with a SubIcon. The second and
 * third run the plain one first, so each property they don't set stays null or false.
 */
using GalsaNia.Quatatia.Helper;

namespace GalsaNia.Quatatia.Modules.Notifications.Preview
{
    public class VOPopupPreview : IPopupPreview
    {
        public VOPopupPreview(string icon, NotificationConfig config, bool showEffect = false)
        {
            Config = config;
            Icon = icon;
            ShowEffect = showEffect;
        }

        /// <summary>
        /// PopupPreviewViewModel shows the countdown area only for a non-null deltaTime, so passing
        /// null here looks like the plain constructor.
        /// </summary>
        public VOPopupPreview(string icon, NotificationConfig config, EpochTime deltaTime, bool showEffect = false, string timeIcon = null, bool autoClose = false) : this(icon, config, showEffect)
        {
            DeltaTime = deltaTime;
            TimeIcon = timeIcon;
            AutoClose = autoClose;
        }

        public VOPopupPreview(string icon, NotificationConfig config, string subIcon, bool showEffect = false) : this(icon, config, showEffect)
        {
            SubIcon = subIcon;
        }

        public NotificationConfig Config { get; private set; }
        public string Icon { get; private set; }
        public EpochTime DeltaTime { get; private set; }
        public bool ShowEffect { get; private set; }
        public string SubIcon { get; private set; }
        public string TimeIcon { get; private set; }
        public bool AutoClose { get; private set; }
    }
}
