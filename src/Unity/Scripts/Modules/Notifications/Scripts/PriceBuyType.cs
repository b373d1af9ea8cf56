/*
 * Distinguishes a buy from a sell; Buy is zero and the default.
 */
namespace GalsaNia.Quatatia.Modules.Notifications.Scripts
{
    public enum PriceBuyType
    {
        Buy,
        Sell
    }
}
