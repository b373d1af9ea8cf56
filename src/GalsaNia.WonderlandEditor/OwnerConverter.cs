namespace GalsaNia.WonderlandEditor
{
    /// <summary>
    /// Converts a template field holding the id of the agent owning a dialogue.
    /// </summary>
    public class OwnerConverter : TemplateIdConverter
    {
    }
}
