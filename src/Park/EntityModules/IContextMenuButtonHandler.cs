/*
 * An internal hook called while context menu buttons are prepared.
 */
namespace GalsaNia.Quatatia.Park.EntityModules {
    internal interface IContextMenuButtonHandler {
        void OnContextMenuButtonsPrepare();
    }
}
