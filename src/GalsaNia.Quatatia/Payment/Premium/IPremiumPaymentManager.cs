/*
 * Contract for selling premium currency packages: it exposes the unlocked packages and their
 * templates, maps package ids to payment configs and store products, and starts a purchase by
 * package id.
 */
using System.Collections.Generic;
using Alvario.Modules.Payment;
using Assets.Quatatia.Payment.Premium;
using UnityEngine.Purchasing;

namespace GalsaNia.Quatatia.Payment.Premium
{
    /// <summary>
    /// Service selling the premium currency packages through the store (PremiumPaymentManager).
    /// </summary>
    public interface IPremiumPaymentManager
    {
        bool IsInitialized { get; }
        List<VOPaymentPackage> UnlockedPackages { get; }
        List<VOPaymentPackageTemplate> PaymentPackageTemplates { get; }

        void UnlockPaymentPackage(string packageId);
        void RemovePaymentPackage(string packageId);
        IEnumerable<VOPaymentConfig> GetUnlockedPaymentPackageConfigs();
        IEnumerable<VOPaymentConfig> GetPaymentConfigs(PaymentItemCategory type);
        VOPaymentConfig GetPaymentConfig(string id);
        /// <summary>
        /// Returns the Unity Purchasing product that the store holds for the package id.
        /// </summary>
        Product GetProductInfo(string packageId);
        void BuyPackage(string packageId);
        void OpenPaymentWindow();
    }
}
