/*
 * An event described by a currency icon name and its reward templates.
 */
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Events
{
    public interface ICurrencyCollectionEvent
    {
        string CurrencyIcon { get; }
        IEnumerable<VOEventRewardTemplate> Rewards { get; }
    }
}
