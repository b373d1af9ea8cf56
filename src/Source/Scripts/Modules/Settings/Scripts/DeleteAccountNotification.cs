/*
 * Popup that asks for the password before the account is deleted; processing data sets the title
 * and empties the password field.
 */
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.Settings.Scripts
{
    public class DeleteAccountNotification : AbstractNotification<StandardNotificationData>
    {
        public Text Title;
        public InputField Password;

        protected override void ProcessData(StandardNotificationData data)
        {
            Title.text = data.Title;
            Password.text = string.Empty;
        }
    }
}
