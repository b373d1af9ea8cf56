/*
 * Data for the convert-many popup. It holds the part product whose held count sets the pager's
 * limit, and requests normal priority shown as an overlay.
 */
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.Items.Products.Convertibles.Scripts
{
    public class ConvertManyNotificationData : BaseNotificationData
    {
        public IUserProduct Product { get; set; }

        public override PopupPriority Priority
        {
            get { return PopupPriority.PRIORITY_NORMAL; }
        }

        public override WindowMode WindowMode
        {
            get
            {
                return global::WindowMode.ShowOverlay;
            }
        }
    }
}
