/*
 * Categories by which payment items are grouped and queried through GetPaymentItems.
 */
namespace Alvario.Modules.Payment
{
    public enum PaymentItemCategory
    {
        common,
        package,
        deprecated
    }
}
