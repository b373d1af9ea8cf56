/*
 * Receives a window action whose type derives from BaseWindowAction.
 */
namespace GalsaNia.Quatatia.Modules.Windows {
    public interface IWindowActionProvider<WindowActionType> where WindowActionType : BaseWindowAction {
        void SetWindowAction(WindowActionType action);
    }
}
