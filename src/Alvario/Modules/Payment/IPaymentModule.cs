/*
 * Declares the payment module: events for initialization, purchase, success, user cancellation and
 * errors, plus calls that initialize it, set its catalog and the player, game, server and payment
 * URL, look up items by category or id and Unity Purchasing products, and start a purchase.
 */
using System.Collections.Generic;
using Alvario.Modules.Core;
using UnityEngine.Purchasing;

namespace Alvario.Modules.Payment
{
    public interface IPaymentModule : IModule
    {
        event PaymentCallback OnPaymentInitialized;
        event PaymentPurchaseCallback OnPurchase;
        event PaymentPurchaseCallback OnPaymentSuccessfully;
        event PaymentCallback OnUserCanceled;
        event PaymentErrorCallback OnError;

        bool IsInitialized { get; }

        void Initialize();
        void SetPaymentItems(ICollection<VOPaymentConfig> items);
        List<VOPaymentConfig> GetPaymentItems(PaymentItemCategory type);
        VOPaymentConfig GetPaymentConfigById(string id);
        Product GetProduct(string packageId);
        void Purchase(string packageId);
        void SetPlayerId(long playerId);
        void SetPaymentUrl(string url);
        void SetGameId(int id);
        void SetServerId(int id);
    }
}
