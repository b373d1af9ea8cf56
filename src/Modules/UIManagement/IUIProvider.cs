/*
 * Answers whether to show next and gives an index through the out parameter.
 */
namespace GalsaNia.Quatatia.Modules.UIManagement {
    public interface IUIProvider {

        bool ShowNext(out int index);

    }
}
