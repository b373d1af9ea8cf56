/*
 * Fills a backend notification view from its data: title, content, an optional subtitle, and an
 * icon with an optional overlay icon. Each optional element is reset first. It is switched on only
 * when both its UI reference and its text are present. A view that PopupManager reuses for new
 * data therefore shows nothing left from the last popup.
 */
using GalsaNia.Quatatia.Helper;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Notifications.Scripts
{
    public class StandardBackendNotification : BackendNotification<BackendNotificationData>
    {
        public Text TextLabel;
        public Text TitleLabel;
        public Text SubTitle;
        public Image Icon;
        public Image IconBackground;
        public Image IconOverlay;

        protected override void ProcessData(BackendNotificationData data)
        {
            base.ProcessData(data);

            _data = data;
            _onClose = _data.OnClose;

            TitleLabel.text = _data.Title;
            TextLabel.text = _data.Content;
            if (SubTitle != null && !string.IsNullOrEmpty(_data.SubTitle))
            {
                SubTitle.text = _data.SubTitle;
                SubTitle.gameObject.SetActive(true);
            }
            else if (SubTitle != null)
            {
                SubTitle.gameObject.SetActive(false);
            }

            // Reset state: icon and overlay hidden, background shown.
            if (Icon != null)
                Icon.gameObject.SetActive(false);

            if (IconBackground != null)
                IconBackground.gameObject.SetActive(true);

            if (IconOverlay != null)
                IconOverlay.gameObject.SetActive(false);

            if (Icon != null && !string.IsNullOrEmpty(data.Icon))
            {
                Icon.gameObject.SetActive(true);

                Icon.sprite = IconUtils.GetIcon(data.Icon);

                // The overlay appears only on top of a shown icon; an overlay name with no icon is
                // ignored.
                if (IconOverlay != null && !string.IsNullOrEmpty(_data.IconOverlay))
                {
                    IconOverlay.gameObject.SetActive(true);
                    IconOverlay.sprite = IconUtils.GetIcon(data.IconOverlay);
                }
            }
        }
    }
}
