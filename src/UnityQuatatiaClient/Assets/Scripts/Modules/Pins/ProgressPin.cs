/*
 * Shows a progress bar, a finish effect and an optional countdown for the IPinProgressProvider
 * passed as Config.Data. Init copies the provider's values and stores the provider. Update then
 * polls the provider every frame. The countdown label refreshes once per second through
 * InvokeRepeating. Update relies on the provider that Init stored.
 */
using GalsaNia.Quatatia.Helper;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Pins
{
    public class ProgressPin : Pin
    {
        public ProgressBar ProgressBar;

        public GameObject FinishEffect;
        public Transform TimeArea;
        public Text TimeLabel;

        IPinProgressProvider _progressProvider;

        public override void Init()
        {
            base.Init();
            // Config.Data must implement IPinProgressProvider, otherwise the cast throws.
            _progressProvider = (IPinProgressProvider)Config.Data;

            ProgressBar.Animate = _progressProvider.AnimateProgress;
            ProgressBar.MaxAmount = _progressProvider.MaxProgressAmount;
            ProgressBar.CurrentAmount = _progressProvider.CurrentProgressAmount;

            UpdateEffect();

            if (_progressProvider.FinishTime != null)
            {
                // Starts at once and repeats every second. Without a finish time, the time area
                // stays hidden.
                InvokeRepeating("UpdateTime", 0, 1);
            }
            else
            {
                HideTime();
            }
        }

        void HideTime()
        {
            if (TimeArea != null)
            {
                TimeArea.gameObject.SetActive(false);
            }
        }

        void UpdateTime()
        {
            // For example, 90 remaining seconds are formatted into the label and the area is
            // shown, while zero or less hides the area.
            var secs = _progressProvider.FinishTime == null ? 0 : _progressProvider.FinishTime.GetRemainingSeconds();
            if (secs > 0)
            {
                if (TimeLabel != null)
                {
                    TimeLabel.text = DateUtils.timeSpanString(secs);
                    TimeArea.gameObject.SetActive(true);
                }
            }
            else
            {
                HideTime();
            }
        }

        void Update()
        {
            // The refresh is keyed on CurrentProgressAmount. When it differs, both amounts are
            // copied again and the finish effect is re-evaluated.
            if (ProgressBar.CurrentAmount != _progressProvider.CurrentProgressAmount)
            {
                ProgressBar.MaxAmount = _progressProvider.MaxProgressAmount;
                ProgressBar.CurrentAmount = _progressProvider.CurrentProgressAmount;
                UpdateEffect();
            }

            // Starts the countdown if a finish time appears after Init.
            if (!IsInvoking("UpdateTime") && _progressProvider.FinishTime != null)
            {
                InvokeRepeating("UpdateTime", 0, 1);
            }
        }

        void UpdateEffect()
        {
            // For example, 10 of 10 shows the effect, and 9 of 10 hides it.
            if (_progressProvider.CurrentProgressAmount == _progressProvider.MaxProgressAmount)
            {
                FinishEffect.SetActive(true);
            }
            else
            {
                FinishEffect.SetActive(false);
            }
        }
    }
}
