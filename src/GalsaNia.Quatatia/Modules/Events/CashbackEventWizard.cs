/*
 * Runs the lifecycle of a cashback event. SetTemplate must be called first, because the threshold
 * lookup and the popup read the stored template. Activation resets the premium spend statistic;
 * removal picks the highest threshold reached, announces the refund in a text message and credits
 * the rounded-up percentage of spent premium to the balance. The popup opens CashbackEventWindow
 * using the same threshold lookup.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Payment;

namespace GalsaNia.Quatatia.Modules.Events
{
    public class CashbackEventWizard : IEventWizard
    {
        CashbackEvent _template;

        IMessageBus _bus;
        IStatistics _statistics;
        IBalanceProvider _balanceProvider;

        public CashbackEventWizard(IMessageBus bus, IStatistics statistics, IBalanceProvider balanceProvider)
        {
            _bus = bus;
            _statistics = statistics;
            _balanceProvider = balanceProvider;
        }

        public Dictionary<string, string> ActivateEvent()
        {
            var clientData = new Dictionary<string, string>();

            // Resets the counter that RemoveEvent and the window both read; the returned client
            // data dictionary stays empty.
            _statistics.SetStat("cashback_premium_count", 0);

            return clientData;
        }

        public void SetTemplate(IEventTemplate template)
        {
            // The cast throws if the template is not a CashbackEvent.
            _template = (CashbackEvent)template;
        }

        public void DeactivateEvent()
        {}

        public void RemoveEvent()
        {
            var currentThreshold = GetCurrentThreshold();

            // If no threshold was reached, nothing is refunded and no message is shown.
            if (currentThreshold != null)
            {
                var currentPremiumSpent = (int)_statistics.GetStatValue("cashback_premium_count");
                var percent = currentThreshold.Percent;
                // Example: 730 spent with thresholds 100, 500 and 1000 at 10, 20 and 30 percent
                // selects 500 at 20 percent, giving 14600 / 100 = 146 returned.
                var currentPremiumGain = (int)Math.Ceiling(currentPremiumSpent * percent / 100f);

                _bus.Publish(new ShowTextMessage(this, "Du hast " + currentPremiumSpent + " Diamanten ausgegeben und erhälst nun " + currentPremiumGain + " Diamanten zurück.", "Cashback-Aktion beendet", "icon_currency_premium"));

                _balanceProvider.UpdateBalance(new BalanceChange(0, currentPremiumGain));
            }
        }

        /// <summary>
        /// Returns the threshold with the largest value not above the amount spent, whatever the
        /// list order, or null if none is reached or the list is empty. With equal threshold
        /// values, the first one in the list wins because the comparison is strict.
        /// </summary>
        VOCashbackThreshold GetCurrentThreshold()
        {
            int currentPremiumSpent = (int)_statistics.GetStatValue("cashback_premium_count");

            VOCashbackThreshold currentThreshold = null;
            foreach (var threshold in _template.CashbackThresholds)
            {
                if (threshold.Threshold <= currentPremiumSpent)
                {
                    if (currentThreshold == null || threshold.Threshold > currentThreshold.Threshold)
                    {
                        currentThreshold = threshold;
                    }
                }
            }

            return currentThreshold;
        }

        public void OpenEventPopup()
        {
            // The window gets the threshold as computed at this moment, which is null below the
            // lowest threshold.
            _bus.Publish(new Navigate(
                this,
                typeof(CashbackEventWindow),
                NavigateAction.Show,
                WindowMode.ShowOverlay,
                new CashbackEventWindowAction(_template, GetCurrentThreshold())));
        }
    }
}
