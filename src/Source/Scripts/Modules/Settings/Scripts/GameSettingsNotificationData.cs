/*
 * Data for GameSettingsNotification: the settings to show, the title inherited from the base data,
 * normal popup priority and overlay window mode. SettingsWindow passes its live settings object
 * here.
 */
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.Settings.Scripts
{
    public class GameSettingsNotificationData : BaseNotificationData
    {
        public GameSettingsNotificationData()
        {
        }

        public override PopupPriority Priority
        {
            get
            {
                return PopupPriority.PRIORITY_NORMAL;
            }
        }

        public ISettings Settings
        {
            get;
            set;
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
