/*
 * Holds a settable title and tip text for a loading screen tip.
 */
namespace GalsaNia.Quatatia.Modules.Tips {
    public interface ILoadingTip {
        string TipTitle { get; set; }
        string Tip { get; set; }
    }
}
