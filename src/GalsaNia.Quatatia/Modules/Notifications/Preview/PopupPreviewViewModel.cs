/*
 * Shows one popup preview: an icon, an optional effect, an optional sub icon and an optional
 * countdown, and it opens the full popup when clicked. SetData stores the preview and redraws, and
 * a null preview hides the whole object. A one-second timer started in Init keeps the countdown
 * label current between redraws. OnClick publishes ShowPopupMessage with the preview's
 * configuration.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Notifications.Preview
{
    public class PopupPreviewViewModel : ViewModelBehavior
    {
        public Image Icon;
        public Transform Effect;

        [Header("Countdown")]
        public Text TimeLabel;
        public Transform TimeArea;
        public Image TimeIcon;

        [Header("Sub Icon")]
        public Image SubIcon;
        public Transform SubIconArea;

        private IPopupPreview _data;

        public void SetData(IPopupPreview previewData)
        {
            _data = previewData;
            Refresh();
        }

        protected override void Init()
        {
            base.Init();
            StartTimer(1f); // Update every second
        }

        private void Refresh()
        {
            // Null data hides the item, and earlier sprites and texts stay as they were until the
            // next non-null SetData.
            if (_data == null)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);
            if (Icon != null)
            {
                Icon.sprite = IconUtils.GetIcon(_data.Icon);
            }

            if (TimeArea != null)
            {
                // The countdown area shows only when DeltaTime is set; UpdateTime also skips the
                // label when it is null, so the hidden label keeps its last text.
                TimeArea.gameObject.SetActive(_data.DeltaTime != null);
            }

            if (Effect != null)
            {
                Effect.gameObject.SetActive(_data.ShowEffect);
            }

            if (SubIconArea != null)
            {
                // The area is shown only for a non-empty SubIcon name, but the sprite lookup below
                // runs either way.
                SubIconArea.gameObject.SetActive(!string.IsNullOrEmpty(_data.SubIcon));
            }

            if (SubIcon != null)
            {
                SubIcon.sprite = IconUtils.GetIcon(_data.SubIcon);
            }

            if (TimeIcon != null)
            {
                TimeIcon.gameObject.SetActive(!string.IsNullOrEmpty(_data.TimeIcon));
                TimeIcon.sprite = IconUtils.GetIcon(_data.TimeIcon);
            }

            // Ends with UpdateTime so the countdown is correct at once rather than after the first
            // tick.
            UpdateTime();
        }

        protected override void OnTimerTick()
        {
            base.OnTimerTick();
            UpdateTime();
        }

        private void UpdateTime()
        {
            if (_data != null && TimeLabel != null && _data.DeltaTime != null)
            {
                TimeLabel.text = DateUtils.timeSpanString(_data.DeltaTime.GetRemainingSeconds(), false);
            }
        }

        public void OnClick()
        {
            // Sends the stored NotificationConfig so the handler of ShowPopupMessage can open the
            // matching full popup.
            _bus.Publish(new ShowPopupMessage(this, _data.Config));
        }
    }
}
