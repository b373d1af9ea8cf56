namespace GalsaNia.WonderlandEditor
{
    /// <summary>
    /// Converts a template field holding the id of a special offer.
    /// </summary>
    public class SpecialOffersFieldConverter : TemplateIdConverter
    {
    }
}
