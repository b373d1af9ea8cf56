/*
 * Pin that shows, once a second, how much time is left on the EpochTime found in its config data.
 * The label is cleared when no timer is present or the time has run out.
 */
namespace GalsaNia.Quatatia.Modules.Construction {
    using GalsaNia.Quatatia.Helper;
    using GalsaNia.Quatatia.Modules.Pins;
    using UnityEngine.UI;

    public class AccelerationPin : Pin {
        public Text TimeLabel;

        public override void Init() {
            base.Init();
            this.InvokeRepeating("UpdateTime", 0f, 1f);
        }

        private void UpdateTime() {
            var timer = this.Config.Data as EpochTime;
            // Missing or non-EpochTime data counts as zero seconds.
            var seconds = timer == null ? 0 : timer.GetRemainingSeconds();
            if (seconds > 0) {
                this.TimeLabel.text = DateUtils.timeSpanString(seconds, false);
            }
            else {
                this.TimeLabel.text = string.Empty;
            }
        }
    }
}
