/*
 * One visitor's purchase wish for a store type, with settable steps, dispose and purchased flags.
 */
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Visitors.Purchase {
    public interface IVisitorPurchase {
        StoreType PurchaseType { get; }
        VisitorData Visitor { get; }
        int Steps { get; set; }
        bool Dispose { get; set; }
        bool Purchased { get; set; }
    }
}
