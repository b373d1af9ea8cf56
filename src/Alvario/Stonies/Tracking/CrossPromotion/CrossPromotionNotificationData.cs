/*
 * Adds a cross-promotion popup's image URL, link and color value, all kept as strings.
 */
using GalsaNia.Quatatia.Modules.Notifications;

namespace Alvario.Stonies.Tracking.CrossPromotion
{
    public class CrossPromotionNotificationData : BackendNotificationData
    {
        public string ImageUrl { get; set; }
        public string Link { get; set; }
        public string ColorValue { get; set; }
    }
}
