/*
 * Buys one event-shop offer: the base payment request gets the offer's base price and quantity
 * one, ExecuteCommand charges through the base before running the offer's actions, and
 * AddTransferData sends the offer id, the template id and the parameters the actions returned.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.ValueObjects;

namespace GalsaNia.Quatatia.Modules.Events.Commands {
	public class BuyEventShopItemRequest : BasePaymentRequest<BuyEventShopItemRequest> {
		List<Dictionary<string, object>> _actionParams;

		VOEventShopItem _offer;
		IEventTemplate _template;

		public BuyEventShopItemRequest(IEventTemplate template, VOEventShopItem offer) :
			base(offer.BasePrice, 1) {
			_offer = offer;
			_template = template;
			_actionParams = new List<Dictionary<string, object>>();
		}

		public override string CommandName {
			get { return "buyEventShopItem"; }
		}

		protected override void ExecuteCommand() {
			// 1. charge
			base.ExecuteCommand();

			// 2. actions
			Dictionary<GlobalActionParam, object> paramsDict = new Dictionary<GlobalActionParam, object>();
			// Every action receives the same dictionary instance, and each action's GetParams
			// result is appended in the offer's order; AddTransferData later sends that list under
			// action_params.
			foreach(IAction action in _offer.Actions) {
				action.Execute(paramsDict);
				_actionParams.Add(action.GetParams());
			}
		}

		protected override void AddTransferData(Dictionary<string, object> data) {
			base.AddTransferData(data);
			data.Add("id", _offer.Id);
			data.Add("template_id", _template.Id);
			data.Add("action_params", _actionParams);
		}
	}
}
