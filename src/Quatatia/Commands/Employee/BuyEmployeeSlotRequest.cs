/*
 * Implements a payment request that unlocks an employee slot in a building. Price handling is left
 * to the payment base class. ExecuteCommand runs the base logic first and then marks the slot as
 * unlocked. Transfer data adds the building and slot ids after the base entries.
 */
using GalsaNia.Core.Game;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Park;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Employees.Commands
{
    public class BuyEmployeeSlotRequest : BasePaymentRequest<BuyEmployeeSlotRequest>
    {
        public override string CommandName
        {
            get { return "buyEmployeeSlot"; }
        }

        private VOBuilding _building;
        private VOEmployeeSlot _employeeSlot;
        private Cell _newBuilderPosition;

        public BuyEmployeeSlotRequest(VOBuilding building, VOEmployeeSlot employeeSlot, VOPrice price) : base(price, 1) {
            _building = building;
            _employeeSlot = employeeSlot;
        }
        
        protected override void ExecuteCommand()
        {
            base.ExecuteCommand();

            // The slot is flagged as unlocked only after the base payment execution has returned.
            _employeeSlot.Unlocked = true;
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            base.AddTransferData(data);

            // Reads Id.Value, so the building id must hold a value when transfer data is built.
            data.Add("building_instance_id", _building.Id.Value);
            data.Add("slot_instance_id", _employeeSlot.Id);
        }
    }
}
