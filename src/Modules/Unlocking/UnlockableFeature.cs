/*
 * Lists every feature that can be locked or unlocked, from top-level UI and screens down to single
 * context menu buttons. Values are written to and read from JSON as member names, so renaming or
 * removing a member breaks stored values that use the old name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GalsaNia.Quatatia.Modules.Unlocking {
    [JsonConverter(typeof(StringEnumConverter))]
    public enum UnlockableFeature {
        AdvisorUI,
        BalanceUI,
        MenuButtons,

        VisitorInfo,
        XpInfo,
        MiniNotifications,
        Warehouse,
        Shop,
        Trade,
        Bank,
        Friends,
        Achievements,
        Settings,
        Booster,
        ContextMenus,
        ContextMenusShopButton,
        ContextMenusDeleteButton,
        EnclosureContextMenuExtend,
        EnclosureContextMenuZookeeper,
        EnclosureContextMenuInfoScreen,
        SellItems,
        Visitors,
        ParkExtensions,
        CrossPromo,
        PhotoShare,
        VideoAds
    }
}
