/*
 * Charges a price to restart an event decoration's currency drop: the price and currency come from
 * the decoration template's event info, and after the base charge runs, the decoration's next drop
 * time is set to DropDuration from now; the request also sends the decoration instance id.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Decoration;
using GalsaNia.Quatatia.Modules.Events.DecoEvents;
using System.Collections.Generic;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;

namespace GalsaNia.Quatatia.Modules.Events {
	public class ChargeEventDecoRequest : BasePaymentRequest<ChargeEventDecoRequest> {
		DecorationDataProvider _dataProvider;

		public ChargeEventDecoRequest(DecorationDataProvider dataProvider) : base(GetPrice(dataProvider.Template.EventInfo), 1) {
			_dataProvider = dataProvider;
		}

		public override string CommandName {
			get { return "chargeEventDeco"; }
		}

		/// <summary>
		/// Static because it is called in the constructor's base initializer, where instance
		/// members cannot be used.
		/// </summary>
		static IBasePrice GetPrice(VOEventDecoInfo info) {
			return new VOPrice(info.Price, info.Currency);
		}

		protected override void ExecuteCommand() {
			// 1. charge
			base.ExecuteCommand();

			// 2. actions
			_dataProvider.Data.EventCurrencyDropTime = EpochTime.FromDelta(_dataProvider.Template.EventInfo.DropDuration);
		}

		protected override void AddTransferData(Dictionary<string, object> data) {
			base.AddTransferData(data);
			data.Add("instance_id", _dataProvider.Id);
		}
	}
}
