/*
 * Tracks an enclosure's animals in two ways. A short counter marks a recent addition and advances
 * on each simulation update. When built with isOwn, a pin is shown while no animals are inside.
 * Clicking that pin opens the warehouse if it holds a matching animal, otherwise the shop filtered
 * to the enclosure's category.
 */
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Items.Products.Shop;
using GalsaNia.Quatatia.Modules.Items.Warehouse.Scripts;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;

namespace GalsaNia.Quatatia.Modules.Enclosures
{
	public class AnimalsInEnclosureTrackerModule : IGameEntityModule, ISimulationListener, IPinActionHandler
	{
		/// <summary>
		/// -1 means no recent addition, and 0 to 2 count updates since the last one. It starts at
		/// 0, so a new module reports a new animal until three updates pass.
		/// </summary>
		private int _newAnimalCounter;
		private EnclosureContainerModule _container;
		private PinModule _pinModule;
		private IMessageBus _bus;
		private EnclosureDataProvider _enclosureDataProvider;
		private bool _isOwn;

		public readonly PinConfig MISSING_ANIMAL_PIN = new PinConfig("missing_animal_pin", PinBaseType.StandardPin, float.PositiveInfinity) { IconName = "icon_flat_elefant", Depth = 1, PinBaseType = PinBaseType.GreenPin };
		
		/*
		 * counter to determine age of latest addition to enclosure
		 */ 
		public bool HasNewAnimal => !(_newAnimalCounter == -1);
		public GameEntity Owner { get; set; }

		public AnimalsInEnclosureTrackerModule(EnclosureContainerModule container, EnclosureDataProvider enclosureDataProvider, PinModule pinModule, IMessageBus bus, bool isOwn)
		{
			_container = container;
			_pinModule = pinModule;
			_bus = bus;
			_enclosureDataProvider = enclosureDataProvider;
			_isOwn = isOwn;
		}
		
		/// <summary>
		/// Restarts the count, so HasNewAnimal stays true for the next three updates.
		/// </summary>
		public void AddedAnimal()
		{
			_newAnimalCounter = 0;
		}

		public void AdvanceSimulation(ParkState state)
		{
			
		}

		/*
		 * counter to determine age of latest addition to enclosure
		 */ 
		public void UpdateSimulation()
		{
			// Pins are refreshed before the early return, so they update even when no animal was
			// recently added.
			if (_isOwn)
				UpdatePins();
			if (_newAnimalCounter == -1)
				return;
			// Example: after AddedAnimal the counter goes to 1, then 2, then reaches 3 on the
			// third update and is set to -1.
			_newAnimalCounter++;
			if (_newAnimalCounter >= 3) {
				_newAnimalCounter = -1;
			}
		}
		
		private void UpdatePins()
		{
			if (_container.ContainsAnimals) {
				_pinModule.HidePin(MISSING_ANIMAL_PIN);
			} else {
				_pinModule.ShowPin(MISSING_ANIMAL_PIN);
			}
		}

		public void CommitPinAction(PinConfig pinConfig)
		{
			if (pinConfig == MISSING_ANIMAL_PIN) {
				ShopCategory enclosureCategory = _enclosureDataProvider.Template.Type.GetCategory();
				// A warehouse product matches when it has stock and its shop info lists both the
				// Animal category and the enclosure's category.
				bool hasAnimalInWarehouse = ServiceLocator.Instance.GetService<IProductManager>().GetWarehouse().GetProducts().Any(
					e => {
						if (e.Count == 0) return false;
						ProductShopInfo shopInfo = e.ProductTemplate.GetExtensionData<ProductShopInfo>();
						return shopInfo.Categories.Contains(ShopCategory.Animal) && shopInfo.Categories.Contains(enclosureCategory);
					}
				);
				if (hasAnimalInWarehouse) {
					_bus.Publish(new Navigate(this, typeof(WarehouseWindow), NavigateAction.Show));
				} else {
					ShopWindowAction shopWindowAction = new ShopWindowAction(new[] { enclosureCategory }, null);
					ServiceLocator.Instance.GetService<IShopManager>().OpenShop(shopWindowAction);
				}
			}
		}
	}
}
