/*
 * Lists the states a shop item's lock check can report, including Unlocked.
 */
namespace GalsaNia.Quatatia.Modules.Shop.Scripts {
    public enum ShopItemLockedReason {
        MinLevel,
        BuyLimitReached,
        InsufficientBalance,
        UnlockRequired,
        Unlocked
    }
}
