/*
 * One purchase wish of a fixed store type; its visitor and its Dispose and Purchased flags are set
 * from outside, by the manager and by commands.
 */
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Visitors.Purchase
{
    public class VOVisitorPurchase : IVisitorPurchase
    {
        public VOVisitorPurchase(StoreType purchaseType)
        {
            PurchaseType = purchaseType;
        }
        
        public StoreType PurchaseType { get; private set; }
        public VisitorData Visitor { get; set; }
        public int Steps { get; set; }
        public bool Dispose { get; set; }
        public bool Purchased { get; set; }
    }
}
