/*
 * Paid request that feeds a whole enclosure with one food type. Executing it grants XP for every
 * contained animal, then resets the food need through the enclosure's food module, passing the
 * first animal. The per-animal gain comes from the first animal's template entry for the food
 * module's need type and the chosen food. Transfer data adds the enclosure id and the food type.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.EnclosureObjects.Feeding;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Animals.Needs
{
    public class FeedEnclosureRequest : BasePaymentRequest<FeedEnclosureRequest>
    {
        private EnclosureDataProvider _enclosure;
		private FoodType _foodType;

		public FeedEnclosureRequest(IBasePrice price, EnclosureDataProvider enclosure, FoodType foodType) : base(price, 1)  {
			_enclosure = enclosure;
			_foodType = foodType;
        }

		public override string CommandName {
			get { return "feedEnclosure"; }
		}

		protected override void ExecuteCommand()
		{
			base.ExecuteCommand();
			IEnumerable<GameEntity> animals = _enclosure.Owner.GetModule<EnclosureContainerModule>().GetContainedObjectsByModule<AnimalDataProvider>();
			AnimalDataProvider animal = animals.FirstOrDefault().GetModule<AnimalDataProvider>();
			EnclosureNeedModule needModule = _enclosure.Owner.GetModule<EnclosureNeedFoodModule>();
			// XP is the animal count times one animal's gain; for example, 4 animals with a gain
			// of 5 give 20.
			int xp = animals.Count() * animal.Template.Needs.FirstOrDefault(n => n.NeedType == needModule.NeedType).GetXpGain(_foodType);

			ServiceLocator.Instance.GetService<User.Level.IUserLevelProvider>().GrantXp(xp, Vector3.zero, false, false);
			needModule.ResetNeed(animal);
		}

		protected override void AddTransferData(Dictionary<string, object> data)
		{
			base.AddTransferData(data);
			data.Add("instance_id", _enclosure.Id);
			data.Add("food_type", _foodType);
		}
    }
}
