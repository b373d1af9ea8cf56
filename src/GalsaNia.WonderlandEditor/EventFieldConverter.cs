namespace GalsaNia.WonderlandEditor
{
    /// <summary>
    /// Converts a template field holding the id of an event template.
    /// </summary>
    public class EventFieldConverter : TemplateIdConverter
    {
    }
}
