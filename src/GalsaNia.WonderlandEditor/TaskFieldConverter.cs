namespace GalsaNia.WonderlandEditor
{
    /// <summary>
    /// Converts a template field holding the id of a task template.
    /// </summary>
    public class TaskFieldConverter : TemplateIdConverter
    {
    }
}
