/*
 * Notification data for the animal grown popup: normal priority, shown as an overlay. Equals
 * always returns false, so no two instances ever compare equal.
 */
namespace GalsaNia.Quatatia.Modules.Animals.Scripts
{
    using GalsaNia.Quatatia.Modules.Animals.Park;
    using GalsaNia.Quatatia.Modules.Notifications;

    public class AnimalGrownNotificationData : BaseNotificationData
    {
        public override PopupPriority Priority
        {
            get
            {
                return PopupPriority.PRIORITY_NORMAL;
            }
        }

        public override WindowMode WindowMode
        {
            get
            {
                return global::WindowMode.ShowOverlay;
            }
        }

        public AnimalDataProvider Animal { get; set; }

        public override bool Equals(INotificationData other)
        {
            return false;
        }
    }
}
