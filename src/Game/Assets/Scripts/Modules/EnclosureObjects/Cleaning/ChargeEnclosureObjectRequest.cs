/*
 * Paid request that refills an enclosure object's charges to the "enclosure_object_charge_gain"
 * constant. It then refreshes the enclosure's need simulation for the need type the object serves.
 * The caller supplies the price, and the quantity is always 1.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.EnclosureObjects.Cleaning
{
    public class ChargeEnclosureObjectRequest : BasePaymentRequest<ChargeEnclosureObjectRequest>
    {
        private EnclosureObjectChargeModule _module;

        public ChargeEnclosureObjectRequest(IBasePrice price, EnclosureObjectChargeModule enclosureObject) : base(price, 1)
        {
            _module = enclosureObject;
        }

        protected override void ExecuteCommand()
        {
            base.ExecuteCommand();
            // Charges are set after base.ExecuteCommand, so the refill follows the payment step.
            _module.SetCharges((int)Const.Get("enclosure_object_charge_gain"));
            // First throws InvalidOperationException if the owning enclosure has no
            // EnclosureNeedModule with the object's need type.
            var needModule = _module.Owner.GetModule<EnclosureObjectDataProvider>().EnclosureEntity.GetModules<EnclosureNeedModule>().First(e => e.NeedType == _module.NeedType);
            needModule.UpdateSimulation();
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            base.AddTransferData(data);
            // The id is taken from the charge module itself.
            data.Add("instance_id", _module.Id);
        }

        public override string CommandName
        {
            get { return "chargeEnclosureObject"; }
        }
    }
}
