/*
 * Wizard that drives a decoration event's lifecycle; SetTemplate must run first, since every other
 * method reads the DecoEvent it stores. ActivateEvent adds an EventShop entry for each reward,
 * moves stored event decorations to their empty variant, and attaches an EventDecoModule to each
 * placed decoration of this event. RemoveEvent removes those shop entries and clears every
 * decoration's drop time. DeactivateEvent does nothing.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Decoration;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.UserProductInfo;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.Payment;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Quatatia.Modules.Events {
	public class DecoEventWizard : IEventWizard {
		DecoEvent _template;
		IMessageBus _bus;
		IEventManager _eventManager;
		IInstanceManager _instanceManager;
		IProductManager _productManager;
		IQuataTiaEntityFactory _decoFactory;
		IConstructionManager _constructionManager;
		IPaymentManager _paymentManager;
		ParkSimulator _parkSimulator;

		public DecoEventWizard(IMessageBus bus, IEventManager eventManager, IInstanceManager instanceManager, IProductManager productManager, IFactoryManager factoryManager, IConstructionManager constructionManager, IPaymentManager paymentManager, ParkSimulator parkSimulator) {
			_bus = bus;
			_eventManager = eventManager;
			_instanceManager = instanceManager;
			_productManager = productManager;
			// Only the decoration factory is kept; its templates are scanned to find the
			// decorations that belong to this event.
			_decoFactory = factoryManager.GetFactoryByEntityType(GameEntityTypeZoo.DECORATIONS);
			_constructionManager = constructionManager;
			_paymentManager = paymentManager;
			_parkSimulator = parkSimulator;
		}

		public void SetTemplate(IEventTemplate template) {
			// Throws InvalidCastException if the template is not a DecoEvent.
			_template = (DecoEvent)template;
		}

		public Dictionary<string, string> ActivateEvent() {
			Dictionary<string, string> results = new Dictionary<string, string>();

			foreach (VOEventRewardTemplate reward in _template.Rewards) {
				_eventManager.EventShop.Add(new VOEventReward() { RewardId = reward.Id });
			}

			BalanceChange change = new BalanceChange();
			change.UpdateBalanceChange(Currency.Event, 0);

			RemoveChargesFromUserProducts();
			ActivateDecosInPark();

			return results;
		}

		private void RemoveChargesFromUserProducts() {
			IEnumerable<VODecorationTemplate> decos = _decoFactory.GetTemplates().Select(e => (VODecorationTemplate)e).Where(e => e.EventInfo != null && (MongoId)e.EventInfo.EventId == _template.Id);
			foreach (VODecorationTemplate deco in decos) {
				IConstructionPlan plan = _constructionManager.GetPlanForObject(deco.Id);
				// remove from inventory
				IUserProduct userProduct = _productManager.GetWarehouse().GetProduct(plan.ProductTemplate.Id);
				// If the warehouse stack found by product id holds items, they move to the empty
				// variant. When an empty stack exists, the counts merge into it and the first
				// stack drops to zero; for example, 2 and 1 become 0 and 3. Otherwise the stack
				// itself is marked empty.
				if (userProduct != null && userProduct.Count > 0) {
					// check if we have an empty one
					DecorationUserProductInfo info = new DecorationUserProductInfo() { Empty = true };
					IUserProduct emptyDeco = _productManager.GetWarehouse().GetProduct(plan.ProductTemplate.Id, info: info);
					if (emptyDeco != null) {
						emptyDeco.Count += userProduct.Count;
						userProduct.Count = 0;
					} else {
						userProduct.SetInfo(info);
					}
				}
			}
		}

		private void ActivateDecosInPark() {
			// loop userdecos, find those that belong to this event and fix their products
			IEnumerable<GameEntity> decorations = _instanceManager.Main.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.DECORATIONS);
			foreach (GameEntity entity in decorations) {
				DecorationDataProvider data = entity.GetModule<DecorationDataProvider>();
				VODecorationTemplate decoTemplate = data.Template;
				// Each placed decoration of this event gets its drop time cleared and a PinModule,
				// reused if already present, which the new EventDecoModule receives; that module
				// is also registered as a park simulation listener.
				if (decoTemplate.EventInfo != null && (MongoId)decoTemplate.EventInfo.EventId == _template.Id) {
					data.Data.EventCurrencyDropTime = null;
					IUserEvent userEvent = _eventManager.GetUserEvent(_template.Id);
					PinModule pin;
					if (!entity.HasModule<PinModule>(out pin)) {
						pin = new PinModule(_bus, _instanceManager, PinPosition.Default);
						entity.AddModule(pin);
					}
					EventDecoModule eventDeco = new EventDecoModule(_eventManager, _paymentManager, data, pin, userEvent);
					entity.AddModule(eventDeco);
					_parkSimulator.RegisterSimulationListener(eventDeco);
				}
			}
		}

		public void DeactivateEvent() {
		}

		public void RemoveEvent() {
			foreach (VOEventRewardTemplate reward in _template.Rewards) {
				// RemoveAll drops every EventShop entry whose RewardId matches, including
				// duplicates.
				_eventManager.EventShop.RemoveAll(e => (MongoId)e.RewardId == reward.Id);
			}

			// Unlike activation, this clears the drop time of every decoration in the park, not
			// only those belonging to this event.
			IEnumerable<GameEntity> decorations = _instanceManager.Main.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.DECORATIONS);
			foreach (GameEntity entity in decorations) {
				entity.GetModule<DecorationDataProvider>().Data.EventCurrencyDropTime = null;
			}
		}

		public void OpenEventPopup() {
			// Opens DecoEventWindow as an overlay for this template's user event.
			_bus.Publish(new Navigate(this, typeof(DecoEventWindow), NavigateAction.Show, WindowMode.ShowOverlay, new DecoEventWindowAction(_eventManager.GetUserEvent(_template.Id)), true, true));
		}
	}
}
