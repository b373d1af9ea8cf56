namespace GalsaNia.WonderlandEditor
{
    /// <summary>
    /// Converts a template field holding the id of a reason an object cannot be placed.
    /// </summary>
    public class NotPlacableReasonConverter : TemplateIdConverter
    {
    }
}
