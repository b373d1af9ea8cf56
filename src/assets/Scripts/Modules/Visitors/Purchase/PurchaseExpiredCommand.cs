/*
 * Command that records an expired visitor purchase. It reads the purchase value, removes the
 * purchase through the manager and reports the type and value in the transfer data. It does not
 * touch any store or the Purchased flag.
 */
using System.Collections.Generic;

using GalsaNia.Quatatia.Modules.Commands;

namespace GalsaNia.Quatatia.Modules.Visitors.Purchase
{
    public class PurchaseExpiredCommand : AbstractCommand
    {
        private IVisitorPurchase _purchaseType;

        private IVisitorPurchaseManager _purchaseManager;

        private VisitorData _visitorData;

        private float _value;

        public PurchaseExpiredCommand(IVisitorPurchase purchaseType, VisitorData visitorData, IVisitorPurchaseManager purchaseManager)
        {
            _purchaseType = purchaseType;
            _visitorData = visitorData;
            _purchaseManager = purchaseManager;
        }

        public override string CommandName
        {
            get { return "purchaseExpired"; }
        }

        protected override void ExecuteCommand()
        {
            // _value is set only here, so AddTransferData reports a meaningful value only after
            // ExecuteCommand has run.
            _value = _purchaseManager.GetPurchaseValue(_purchaseType.PurchaseType);
            _purchaseManager.RemovePurchase(_visitorData);
        }

        protected override void AddTransferData(System.Collections.Generic.Dictionary<string, object> data)
        {
            data.Add("purchase_type", _purchaseType.PurchaseType);
            data.Add("purchase_value", _value);
        }
    }
}
