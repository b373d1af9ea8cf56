/*
 * Per-visitor data object holding a mood value, passed to visitor modules.
 */
namespace GalsaNia.Quatatia.Modules.Visitors
{
    public class VisitorData
    {
        public int Mood { get; set; }
    }
}
