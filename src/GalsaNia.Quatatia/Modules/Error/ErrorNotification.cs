/*
 * Fills an error notification's title, body and optional icon from its data object, and keeps the
 * data's close callback for the base notification.
 */
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Helper;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Error
{
    public class ErrorNotification : AbstractNotification<ErrorNotificationData>
	{
        public Text Title;
        public Text Content;
        public Image Icon;

        protected override void ProcessData(ErrorNotificationData data)
        {
            _data = data;
            Title.text      = data.Title;
            Content.text    = data.Content;
            // The icon is switched on only when an Icon field is assigned and the data names an
            // icon; otherwise its active state is left as it was.
            if (Icon != null && !string.IsNullOrEmpty(data.Icon))
            {
                Icon.gameObject.SetActive(true);
                Icon.sprite = IconUtils.GetIcon(data.Icon);
            }

            _onClose    = data.OnClose;
        }
    }
}
