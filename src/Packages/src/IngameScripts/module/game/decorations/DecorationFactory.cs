/*
 * Builds decoration entities by adding modules after the base ones. Every decoration gets
 * placement modules, one shared data provider, an action-spot provider and a shop module. Plants
 * also get a PinModule and a DecorationWaterModule that uses it. Templates whose event id resolves
 * to a user event get an EventDecoModule on the existing or a new PinModule. The factory answers
 * only for the Decoration construction category.
 */
using System;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.WebServices.Batches;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Dialogues;
using GalsaNia.Quatatia.Modules.Unlocking;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Input;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Modules.Items.Warehouse.Scripts;
using GalsaNia.Quatatia.Modules.Items;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.User.Level;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Modules.Extension;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.PathNetwork;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Modules.Decoration.ActionSpots;
using GalsaNia.Quatatia.Modules.Events;

namespace GalsaNia.Quatatia.Modules.Decoration {

	public class DecorationFactory : GenericFactory<VODecorationTemplate, VODecoration> {
		private IInputManager _inputManager;
		private IConstructionManager _constructionManager;
		private IProductManager _productManager;
		private IShopManager _shopManager;
		private IUserLevelProvider _userLevelProvider;
		private IBalanceProvider _balanceProvider;
		private IExtensionManager _extensionManager;
		private IEventManager _eventManager;
		private IPaymentManager _paymentManager;

		public DecorationFactory(IMessageBus messageBus, IBatchManager executionBatchManager, ISoundManager soundManager, IInstanceManager instanceManager, IDialogueManager dialogueManager, IInputManager inputManager, IShopManager shopManager, IUnlockManager unlockManager, IProductManager productManager, IUserLevelProvider userLevelProvider, IConstructionManager construtionManager, IBalanceProvider balanceProvider, IExtensionManager extensionManager, IEventManager eventManager, IPaymentManager paymentManager)
			: base(messageBus, "decoration", executionBatchManager, soundManager, dialogueManager, instanceManager, unlockManager) {
			_inputManager = inputManager;
			_constructionManager = construtionManager;
			_productManager = productManager;
			_shopManager = shopManager;
			_userLevelProvider = userLevelProvider;
			_balanceProvider = balanceProvider;
			_extensionManager = extensionManager;
			_eventManager = eventManager;
			_paymentManager = paymentManager;
		}

		// Creates all modules wanted for a decoration
		protected override void AddModules(GameEntity entity, VODecorationTemplate template, VODecoration data, GameObjectDefinition gameObjectDefinition) {
			base.AddModules(entity, template, data, gameObjectDefinition);

			entity.AddModule(new GenericEntityPlacableModule(entity, _instanceManager, true, _balanceProvider, _extensionManager));
			entity.AddModule(new EntityPlacementModule(_inputManager, true, _messageBus, 1));

			// This one provider instance is handed to the water, action-spot, shop and event
			// modules, so they all read and write the same decoration data.
			DecorationDataProvider dataProvider = new DecorationDataProvider(entity, template, data, _executionBatchManager, _messageBus, _unlockManger);
			entity.AddModule(dataProvider);

			if (template.Type == DecorationType.PLANT) {
				// The PinModule is created and added before DecorationWaterModule because the
				// water module keeps a reference to it and shows its pin there.
				PinModule pinModule = new PinModule(_messageBus, _instanceManager, PinPosition.Default);
				entity.AddModule(pinModule);
				entity.AddModule(new DecorationWaterModule(dataProvider, _messageBus, pinModule));
			}

			// A case-sensitive string comparison: only "world" selects world action spots. Any
			// other value, including null, selects DecorationActionSpotProviderModule.
			if (gameObjectDefinition.ActionSpotType == "world") {
				entity.AddModule(new WorldActionSpotProviderModule(_instanceManager.Current.PathManager));
			} else {
				entity.AddModule(new DecorationActionSpotProviderModule(_instanceManager.Current.PathManager, dataProvider));
			}

			entity.AddModule(new ShopEntityModule(dataProvider, _messageBus, _inputManager, _shopManager, _productManager, _userLevelProvider, _constructionManager, _unlockManger));

			// Event modules are added only when the template has event info and the event manager
			// returns a user event for its id. Otherwise nothing is added.
			if (template.EventInfo != null) {
				IUserEvent userEvent = _eventManager.GetUserEvent(template.EventInfo.EventId);
				if (userEvent != null) {
					PinModule pinModule;
					// A plant already has a PinModule from above, so it is reused. For a plant
					// event decoration, the water pin and the event pin then share one PinModule.
					if (!entity.HasModule<PinModule>(out pinModule)) {
						pinModule = new PinModule(_messageBus, _instanceManager, PinPosition.Default);
						entity.AddModule(pinModule);
					}

					entity.AddModule(new EventDecoModule(_eventManager, _paymentManager, dataProvider, pinModule, userEvent));
				}
			}
		}

		/// <summary>
		/// Only the Decoration category is built by this factory. Every other category returns
		/// false.
		/// </summary>
		public override bool BuildsFromConstructionCategory(ConstructionCategory category) {
			return category == ConstructionCategory.Decoration;
		}
	}
}
