/*
 * Internal view states of the tip window: the category list or the detail of one tip.
 */
namespace GalsaNia.Quatatia.Modules.Tips.Scripts {
    enum TipWindowState {
        Categories, TipDetail
    }
}
