namespace GalsaNia.WonderlandEditor
{
    /// <summary>
    /// Converts a template field holding the id of a park extension.
    /// </summary>
    public class ExtensionFieldConverter : TemplateIdConverter
    {
    }
}
