/*
 * Supplies the title and body text for a plain text tooltip.
 */
namespace GalsaNia.Quatatia.Modules.ToolTips {
    public interface ITextToolTipProvider {
        string ToolTipTitle { get; }
        string ToolTipText { get; }
    }
}
