/*
 * Contract for the pool of purchase wishes: handing wishes to visitors and taking them back,
 * reading a store type's value, and removing or completing a visitor's purchase.
 */
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Buildings.Stores;

namespace GalsaNia.Quatatia.Modules.Visitors.Purchase
{
    public interface IVisitorPurchaseManager
    {
        IVisitorPurchase AssignPurchaseWish(VisitorData visitor);
        void UnassignPurchaseWish(VisitorData visitor);
        float GetPurchaseValue(StoreType purchaseType);
        void RemovePurchase(VisitorData visitor);
        void PerformPurchase(VisitorData visitor, StoreModule atStore);
    }
}
