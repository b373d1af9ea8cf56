/*
 * Plain data holder for one loading-screen tip's localized title and text.
 */
namespace GalsaNia.Quatatia.Modules.Tips
{
    public class VOLoadingTip : ILoadingTip
    {
        public string TipTitle { get; set; }

        public string Tip { get; set; }
    }
}
