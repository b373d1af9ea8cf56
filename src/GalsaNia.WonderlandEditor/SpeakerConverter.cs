namespace GalsaNia.WonderlandEditor
{
    /// <summary>
    /// Converts a template field holding the id of the agent who speaks or acts.
    /// </summary>
    public class SpeakerConverter : TemplateIdConverter
    {
    }
}
