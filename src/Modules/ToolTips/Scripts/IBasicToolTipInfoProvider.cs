/*
 * Supplies tooltip content: a title, a description, an error message and a price to display.
 */
using GalsaNia.Quatatia.Payment;

namespace GalsaNia.Quatatia.Modules.ToolTips.Scripts {
    public interface IBasicToolTipInfoProvider {
        
        string Title { get; }

        string Description { get; }

        string ErrorMessage { get; }

        IBasePrice Price { get; }
        
    }
}
