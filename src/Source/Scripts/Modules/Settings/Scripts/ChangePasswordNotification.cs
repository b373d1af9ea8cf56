/*
 * Popup for changing the password: each time data is processed it sets the title and empties the
 * old and new password fields, so no earlier input stays visible.
 */
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.Settings.Scripts
{
    public class ChangePasswordNotification : AbstractNotification<StandardNotificationData>
    {
        public Text Title;
        public InputField OldPassword;
        public InputField NewPassword;

        protected override void ProcessData(StandardNotificationData data)
        {
            Title.text = data.Title;
            OldPassword.text = string.Empty;
            NewPassword.text = string.Empty;
        }
    }
}
