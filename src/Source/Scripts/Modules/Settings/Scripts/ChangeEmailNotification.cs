/*
 * Popup for changing the account email: each time data is processed it sets the title and clears
 * both input fields, so earlier entries don't stay visible.
 */
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.Settings.Scripts
{
    public class ChangeEmailNotification : AbstractNotification<StandardNotificationData>
    {
        public Text Title;
        public InputField Email;
        public InputField Password;

        protected override void ProcessData(StandardNotificationData data)
        {
            Title.text = data.Title;
            Email.text = string.Empty;
            Password.text = string.Empty;
        }
    }
}
