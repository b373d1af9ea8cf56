/*
 * Popup data for the single-conversion confirmation. Item holds the part product that
 * OnConvertConfirmed reads back to convert.
 */
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;

namespace GalsaNia.Quatatia.Modules.Items.Products.Convertibles
{
    public class ConvertProductNotificationData : StandardNotificationData
    {
        public IUserProduct Item { get; set; }
    }
}
