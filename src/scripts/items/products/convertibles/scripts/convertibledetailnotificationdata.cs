/*
 * Data for the convertible detail popup. It carries the part product and asks for normal priority,
 * shown as an overlay.
 */
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Items.Products;

namespace GalsaNia.Quatatia.Modules.Items.Products.Convertibles.Scripts
{
    public class ConvertibleDetailNotificationData : BaseNotificationData
    {
        public override PopupPriority Priority
        {
            get { return PopupPriority.PRIORITY_NORMAL; }
        }

        public override WindowMode WindowMode
        {
            get { return global::WindowMode.ShowOverlay; }
        }

        /// <summary>
        /// ConvertibleDetailNotification stores this in ProcessData and dereferences it in Init.
        /// </summary>
        public IUserProduct Product { get; set; }
    }
}
