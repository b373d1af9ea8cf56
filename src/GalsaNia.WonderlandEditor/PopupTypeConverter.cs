namespace GalsaNia.WonderlandEditor
{
    /// <summary>
    /// Converts a template field holding the id of a popup (its type name).
    /// </summary>
    public class PopupTypeConverter : TemplateIdConverter
    {
    }
}
