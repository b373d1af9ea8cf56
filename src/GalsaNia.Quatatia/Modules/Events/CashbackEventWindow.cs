/*
 * Window showing the player's progress in a running cashback event: the reached and next
 * threshold, the premium amount to be returned so far, a progress bar and a countdown. Init reads
 * the spend counter from the statistics service fetched in registerServices. The timer refreshes
 * the countdown on each tick and closes the window once the event's remove date has passed.
 */
using System;
using System.Linq;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Services;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Events
{
    public class CashbackEventWindow : BaseWindow<CashbackEventWindowAction>
    {
        public Text CurrentThreshold;
        public Text NextThreshold;
        public Text RemainingTime;
        public Text CurrentPremiumGain;
        public ProgressBar Progress;
        
        IStatistics _statistics;

        protected override void registerServices()
        {
            base.registerServices();
            _statistics = _serviceLocator.GetService<IStatistics>();
        }

        protected override void Init()
        {
            base.Init();

            // A null threshold means no threshold has been reached yet; the threshold texts, the
            // gain text and the progress bar are then left untouched.
            if (_windowAction.CurrentThreshold != null)
            {
                CurrentThreshold.text = _windowAction.CurrentThreshold.Threshold + " - " + _windowAction.CurrentThreshold.Percent + "%";

                var orderedThresholds = _windowAction.CurrentEvent.CashbackThresholds.OrderBy(e => e.Threshold).ToList();
                var currentThresholdIndex = orderedThresholds.IndexOf(_windowAction.CurrentThreshold);
                // IndexOf compares by reference, so CurrentThreshold must be an element of the
                // event's own list. Example: thresholds 100, 500 and 1000 with current 500 give
                // 1000 as next; at 1000, the highest, the next is 1000 itself.
                var nextThreshold = currentThresholdIndex >= orderedThresholds.Count - 1 ? _windowAction.CurrentThreshold : orderedThresholds[currentThresholdIndex + 1]; 
                NextThreshold.text = nextThreshold.Threshold + " - " + nextThreshold.Percent + "%";

                int currentPremiumSpent = (int)_statistics.GetStatValue("cashback_premium_count");
                // The product is computed in integers and then divided as a float and rounded up:
                // 153 spent at 20 percent gives 3060 / 100 = 30.6, shown as 31.
                int currentPremiumGain = (int)Math.Ceiling(currentPremiumSpent * _windowAction.CurrentThreshold.Percent / 100f);
                CurrentPremiumGain.text = "Du erhälst: " + currentPremiumGain;
                
                Progress.UpdateCurrentAndMaxAmount(currentPremiumSpent, nextThreshold.Threshold);
            }

            // The countdown text is filled only by the timer ticks, not by Init.
            StartTimer(1);
        }

        protected override void OnTimerTick()
        {
            base.OnTimerTick();

            var seconds = _windowAction.CurrentEvent.RemoveDate.GetRemainingSeconds();
            // A remaining time of zero or less closes the window; the return skips updating the
            // text of a closed window.
            if(seconds <= 0)
            {
                OnCloseClicked();
                return;
            }

            RemainingTime.text = DateUtils.timeSpanString(seconds, false);
        }
    }
}
