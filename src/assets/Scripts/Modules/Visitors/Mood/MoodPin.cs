/*
 * Pin that shows a visitor's mood change. It sets an up or down thumb icon and an icon for the
 * reason, both read from the MoodPinData attached to its config.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Pins;

using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Visitors.Mood
{
    public class MoodPin : Pin
    {
        #region Fields

        public Image Thumb;
        public Image ReasonIcon;

        #endregion Fields



        #region Methods

        public override void Init()
        {
            base.Init();

            // Config.Data is expected to hold a MoodPinData, which the mood module assigns before
            // it shows the pin.
            var pinData = Config.Data as MoodPinData;

            if (Thumb != null) {
                Thumb.sprite = IconUtils.GetIcon(pinData.Increased ? "icon_mood_increase" : "icon_mood_decrease");
            }

            if (ReasonIcon != null) {
                ReasonIcon.sprite = IconUtils.GetIcon(pinData.ReasonIcon);
            }
        }

        #endregion Methods
    }
}
