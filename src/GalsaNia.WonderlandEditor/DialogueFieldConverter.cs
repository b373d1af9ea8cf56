namespace GalsaNia.WonderlandEditor
{
    /// <summary>
    /// Converts a template field holding the id of a dialogue.
    /// </summary>
    public class DialogueFieldConverter : TemplateIdConverter
    {
    }
}
