/*
 * Popup that shows one package: ProcessData hands the config to the embedded
 * PaymentPackageViewModel, whose setter redraws it. ClosePopup receives the SendMessageUpwards
 * calls from that view model. The data class opens as an overlay.
 */
using GalsaNia.Quatatia.Modules.Notifications;
using Alvario.Modules.Payment;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Payment.Premium.Scripts
{
    public class PremiumPackagesNotification : AbstractNotification<PremiumPackagesNotificationData>
    {
        public Text Title;
        public PaymentPackageViewModel Package;

        protected override void ProcessData(PremiumPackagesNotificationData data)
        {
            Package.Package = data.PackageConfig;
        }

        public void ClosePopup()
        {
            Close();
        }
    }

    public class PremiumPackagesNotificationData : BaseNotificationData
    {
        public override WindowMode WindowMode {get{return global::WindowMode.ShowOverlay;}}
        public VOPaymentConfig PackageConfig { get; set; }
    }
}
