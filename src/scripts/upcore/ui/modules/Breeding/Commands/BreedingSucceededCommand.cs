/*
 * Completes a finished breeding. It looks up both parents from the slot's current breeding and
 * adds one baby animal product to the warehouse, with a level derived from the parents. It copies
 * that level onto the supplied animal, shows the birth popup and clears the slot. It then tries to
 * place the baby in the enclosure. When the enclosure lacks room, has reached its room-mate limit
 * or has an active need, a standard popup explains why instead. The slot id and the new warehouse
 * product id are sent as transfer data.
 */
using GalsaNia.Quatatia.Modules.Animals;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Breeding.Scripts;
using System.Collections.Generic;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Items.Products.UserProductInfo;
using System;
using System.Linq;
using GalsaNia.Quatatia.Park;
using UnityEngine;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.PushNotifications;

namespace GalsaNia.Quatatia.Modules.Breeding.Commands
{
	public class BreedingSucceededCommand : AbstractCommand
	{
		private VOBreedingSlot _slot;
		private IBreedingManager _breedingManager;
		private IProductTemplate _product;
		private AnimalDataProvider _animal;
		private IUserProduct _userProduct;
		private GameEntity _enclosure;
		private IConstructionManager _constructions;

		public BreedingSucceededCommand (VOBreedingSlot slot, IProductTemplate product, AnimalDataProvider animal, GameEntity enclosure)
		{
			_product = product;
			_animal = animal;
			_enclosure = enclosure;
			_slot = slot;
			// Both managers come from the global service locator, not from the constructor
			// arguments.
			_breedingManager = GalsaNia.Core.Service.ServiceLocator.Instance.GetService<IBreedingManager>();		
			_constructions = GalsaNia.Core.Service.ServiceLocator.Instance.GetService<IConstructionManager> ();
		}
	

		public override string CommandName {
			get { return "breedingSucceeded"; }
		}

		protected override void ExecuteCommand ()
		{
			// First throws if either parent is no longer among the park's animal entities. The ids
			// are read here, before CleanUpBreeding below, while the slot still holds its
			// breeding.
			var male = _instanceManager.Main.EntityManager.GetEntitiesOfType (GalsaNia.Quatatia.Park.GameEntityTypeZoo.ANIMALS).First(e => e.GetModule<AnimalDataProvider>().Id == _slot.CurrentBreeding.MaleId).GetModule<AnimalDataProvider>();
			var female = _instanceManager.Main.EntityManager.GetEntitiesOfType (GalsaNia.Quatatia.Park.GameEntityTypeZoo.ANIMALS).First(e => e.GetModule<AnimalDataProvider>().Id == _slot.CurrentBreeding.FemaleId).GetModule<AnimalDataProvider>();
			
			// Baby level is the parents' average rounded down plus one, capped at the
			// max_animal_level constant. Example: levels 3 and 4 give floor(3.5) + 1 = 4. Two
			// parents already at the cap would give cap + 1, which is cut back to the cap.
			var productInfo = new AnimalUserProductInfo { IsBaby = true, Level = Math.Min(Mathf.FloorToInt((male.Data.Level + female.Data.Level) / 2f) + 1, (int)Const.Get("max_animal_level"))};

			// The product is added before any placement check, so it exists even when the baby
			// cannot be placed below; its id is what AddTransferData sends.
			_userProduct = _productManager.GetWarehouse().AddProduct((string)_product.Id, 1, false, productInfo);
			_animal.Data.Level = productInfo.Level;


			_messageBus.Publish(new ShowPopupMessage(this, new NotificationConfig(typeof(AnimalBornNotification), new NotificationButton[] {}, new AnimalBornNotificationData(){ Animal = _animal })));

			// Runs after the parent lookup, which depends on the slot's breeding data.
			_breedingManager.CleanUpBreeding(_slot);

			_statistics.IncrementStat("animals_bred");
			_statistics.IncrementStat(_animal.Template.Id + "_bred");
			// The species' breeding bonus stat is reset to zero after every successful birth.
			_statistics.SetStat(_animal.Template.Id + "_breeding_bonus", 0.0f);

			var animalPlacableModule = _animal.Owner.GetModule<AnimalPlacableModule> ();
			MultiblePossibleNotificationData data = null;

			var translation = _constructions.GetPlanForObject (_animal.Template.Id).ProductTemplate.Translation;
			var icon = _constructions.GetPlanForObject (_animal.Template.Id).ProductTemplate.Skin;

			// Space and room-mates are checked first, against the animals the enclosure already
			// holds. Only when they pass are the enclosure's needs checked, so at most one
			// blocking popup is built.
			if (!animalPlacableModule.HasActualSpaceFor (_enclosure.GetModule<EnclosureContainerModule> (), _enclosure.GetModule<EnclosureContainerModule> ().GetContainedObjectsByModule<AnimalDataProvider> ()) || animalPlacableModule.MaxRoomMatesReached (_enclosure.GetModule<EnclosureContainerModule> ().GetContainedObjectsByModule<AnimalDataProvider> ())) {
				data = new MultiblePossibleNotificationData {
					Title = Loca.Get ("not_enough_space_for_baby_title"),
					Content = Loca.Get ("not_enough_space_for_baby_text", "animal", translation)
				};
			} else if (_enclosure.GetModules<EnclosureNeedModule>().Any(e => e.NeedActive)) {
				data = new MultiblePossibleNotificationData {
					Title = Loca.Get ("active_needs_block_baby_title"),
					Content = Loca.Get ("active_needs_block_baby_text", "animal", translation)
				};
			} else {
				// The baby starts on the mother's cell before it is created in the enclosure.
				_animal.Owner.Spatial.MoveTo(female.Owner.Spatial.Cell);
				_animal.UpdatePosition();
				var aC = new CreateAnimalInEnclosureCommand (
					_product,
					_animal,
					_enclosure, _userProduct);
				aC.Execute ();
			}

			// Set only in a blocked case; the popup takes its icon from the skin of the animal's
			// construction plan.
			if (data != null) {
				data.Icon = icon;
				var config = new NotificationConfig (typeof(StandardNotification), new[] {
					new NotificationButton (Loca.Get ("alert_button_ok"), null, NotificationButtonType.Standard)
				}, data);

				_messageBus.Publish(new ShowPopupMessage(this,config));
			}
		}


		protected override void AddTransferData (Dictionary<string, object> data)
		{
			data.Add ("slot_id", _slot.Id);
			// _userProduct is assigned only in ExecuteCommand, which this value depends on.
			data.Add ("user_product_id", _userProduct.Id);
		}
	}
}
