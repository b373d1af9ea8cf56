/*
 * Remembers and restores window state, and accepts base window actions.
 */
namespace GalsaNia.Quatatia.Modules.Windows {
    public interface IWindowStateMemory : IWindowActionProvider<BaseWindowAction> {
        void Restore();
        void Remember();
    }
}
