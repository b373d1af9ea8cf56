/*
 * Defines the payment request that charges a feeding trough with one food type for one animal.
 * When the request runs, it reads the XP factor and charge count from constants keyed by the
 * lower-cased food type and writes them to the trough. It then records the animal, refreshes the
 * trough's food type and restarts the enclosure's matching need simulation. The trough instance id
 * and food type are added to the transferred data.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Modules.Animals.Needs;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.EnclosureObjects.Feeding
{
    public class ChargeFeedingTroughRequest : BasePaymentRequest<ChargeFeedingTroughRequest>
    {
        private FeedingTroughModule _module;

        private FoodType _foodType;

        private string _animalId;

        public ChargeFeedingTroughRequest(IBasePrice price, FeedingTroughModule enclosureObject, FoodType foodType, string animalId) : base(price, 1)
        {
            _module = enclosureObject;
            _foodType = foodType;
            _animalId = animalId;
        }

        protected override void ExecuteCommand()
        {
            // The base step runs first. The trough is only changed after that.
            base.ExecuteCommand();
            // The key comes from the lower-cased enum name, so FoodType.Premium reads
            // "feeding_trough_xp_factor_premium".
            _module.SetXpFactor((int)Const.Get("feeding_trough_xp_factor_" + _foodType.ToString().ToLower()));
            _module.SetCharges((int)Const.Get("feeding_trough_charge_gain_" + _foodType.ToString().ToLower()));
            // ChargedAnimal must be stored before UpdateFoodType, because that method reads it to
            // choose the animal's food type.
            _module.Owner.GetModule<EnclosureObjectDataProvider>().Data.ChargedAnimal = _animalId;
            _module.UpdateFoodType();
            // First needs the enclosure to have an EnclosureNeedModule whose NeedType matches the
            // trough's, and throws if there is none.
            _module.Owner.GetModule<EnclosureObjectDataProvider>().EnclosureEntity.GetModules<EnclosureNeedModule>().First(e => e.NeedType == _module.NeedType).UpdateSimulation();  
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            base.AddTransferData(data);
            data.Add("instance_id", _module.Id);
            data.Add("food_type", _foodType);
        }

        public override string CommandName
        {
            get
            {
                return "chargeFeedingTrough";
            }
        }
    }
}
