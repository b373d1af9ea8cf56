using GalsaNia.WonderlandEditor;

namespace Assets.WonderlandEditor
{
    /// <summary>
    /// Converts a template field holding the id of an event shop reward.
    /// </summary>
    public class EventRewardConverter : TemplateIdConverter
    {
    }
}
