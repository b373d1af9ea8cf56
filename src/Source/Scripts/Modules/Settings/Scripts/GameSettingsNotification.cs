/*
 * Popup form for the game settings. ProcessData copies the current settings into its toggles,
 * inverting the "disabled" and "allow" flags so each toggle reads as a block or enable choice.
 * SettingsWindow reads these toggles back in its save callback.
 */
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.Settings.Scripts
{
    public class GameSettingsNotification : AbstractNotification<GameSettingsNotificationData>
    {
        public Text Title;
        public Toggle VisitorsNone;
        public Toggle VisitorsMedium;
        public Toggle VisitorsHigh;
        public Toggle Animations;
        public Toggle Effects;
        public Toggle BlockMiniquests;
        public Toggle BlockInvites;

        protected override void ProcessData(GameSettingsNotificationData data)
        {
            Title.text = data.Title;
            Animations.isOn = !data.Settings.AnimationsDisabled;
            // Checked only when the filter equals NewVisitor exactly, not when other filter bits
            // are set as well.
            BlockMiniquests.isOn = data.Settings.PopupNotificationFilterLevel == NotificationFilter.NewVisitor;
            BlockInvites.isOn = !data.Settings.AllowFriendRequests;
        }
    }
}
