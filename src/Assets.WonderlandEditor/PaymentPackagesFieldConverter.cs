using GalsaNia.WonderlandEditor;

namespace Assets.WonderlandEditor
{
    /// <summary>
    /// Converts a template field holding the id of a payment package.
    /// </summary>
    public class PaymentPackagesFieldConverter : TemplateIdConverter
    {
    }
}
