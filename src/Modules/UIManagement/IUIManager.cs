/*
 * Queues UI providers, shows the next one, and is told when a UI element is removed.
 */
namespace GalsaNia.Quatatia.Modules.UIManagement {
    public interface IUIManager {

        void UIElementRemoved();

        void AddToQueue(IUIProvider provider);

        void ShowNext();
    }
}
