/*
 * Command that records a completed purchase. It adds the store template's money increase to the
 * store, capped at MoneyCap, marks the purchase as done and reads its value. It then removes the
 * purchase from the visitor through the manager and notifies the store. The transfer data reports
 * the purchase type, the value and the store's instance id.
 */
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Park.Buildings.Stores;
using System;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Visitors.Purchase
{
    public class PerformPurchaseCommand : AbstractCommand
    {
        private IVisitorPurchase _purchaseType;

        private IVisitorPurchaseManager _purchaseManager;

        private VisitorData _visitorData;

        private StoreModule _store;

        private float _value;

        public PerformPurchaseCommand(IVisitorPurchase purchaseType, VisitorData visitorData, IVisitorPurchaseManager purchaseManager, StoreModule store)
        {
            _purchaseType = purchaseType;
            _visitorData = visitorData;
            _purchaseManager = purchaseManager;
            _store = store;
        }

        public override string CommandName
        {
            get { return "performPurchase"; }
        }

        protected override void ExecuteCommand()
        {
            // This is a capped addition: money 90, increase 20 and cap 100 give 100.
            _store.StoreData.Money = Math.Min(_store.StoreData.MoneyCap, (_store.StoreData.Money + _store.StoreTemplate.MoneyIncrease));
            _purchaseType.Purchased = true;
            // The value is read before the purchase is removed and is kept for AddTransferData.
            _value = _purchaseManager.GetPurchaseValue(_purchaseType.PurchaseType);
            _purchaseManager.RemovePurchase(_visitorData);
            _store.PurchasePerformed();
        }

        protected override void AddTransferData(System.Collections.Generic.Dictionary<string, object> data)
        {
            data.Add("purchase_type", _purchaseType.PurchaseType);
            data.Add("purchase_value", _value);
            data.Add("building_instance_id", _store.Owner.GetModule<Park.ParkObjectDataProvider>().Id);
        }
    }
}
