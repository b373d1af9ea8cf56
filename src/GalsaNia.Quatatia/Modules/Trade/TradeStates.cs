/*
 * String constants for the new, accepted and canceled trade states.
 */
namespace GalsaNia.Quatatia.Modules.Trade
{
    public class TradeStates
    {
        public const string STATE_NEW = "new";

        public const string STATE_ACCEPTED = "accepted";

        public const string STATE_CANCELED = "canceled";
    }
}
