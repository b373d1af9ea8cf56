/*
 * Carries the cashback event and the reached threshold, which may be null, into
 * CashbackEventWindow; both are set once in the constructor.
 */
using GalsaNia.Quatatia.Modules.Windows;

namespace GalsaNia.Quatatia.Modules.Events
{
    public class CashbackEventWindowAction : BaseWindowAction
    {
		public CashbackEventWindowAction(CashbackEvent currentEvent, VOCashbackThreshold currentThreshold)
        {
            CurrentEvent = currentEvent;
            CurrentThreshold = currentThreshold;
        }

        public VOCashbackThreshold CurrentThreshold { get; private set;}
        public CashbackEvent CurrentEvent { get; private set;}
    }
}
