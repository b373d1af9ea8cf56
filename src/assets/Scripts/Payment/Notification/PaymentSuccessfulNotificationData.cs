/*
 * Carries a VOUserPayment into the successful-payment popup, which is queued at normal priority
 * and shown as an overlay over the current window.
 */
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Payment.Notifications
{
    public class PaymentSuccessfulNotificationData : BaseNotificationData
    {
        public VOUserPayment PaymentData { get; set; }

        public PaymentSuccessfulNotificationData()
        {
        }

        public override PopupPriority Priority
        {
            get { return PopupPriority.PRIORITY_NORMAL; }
        }

        public override WindowMode WindowMode
        {
            get
            {
                return WindowMode.ShowOverlay;
            }
        }
    }
}
