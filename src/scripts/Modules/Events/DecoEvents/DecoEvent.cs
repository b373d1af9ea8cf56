/*
 * Event template for decoration events, read from JSON: it adds a currency icon, a shop category
 * and a reward list, exposes the rewards through ICurrencyCollectionEvent, and uses the currency
 * icon as the event icon.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Shop;
using Newtonsoft.Json;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Events {
	[System.Serializable]
	public class DecoEvent : VOEventTemplate, ICurrencyCollectionEvent {
		[JsonProperty("currency_icon")]
		public string CurrencyIcon { get; set; } 
		[JsonProperty("shop_category")]
		public ShopCategory ShopCategory { get; set; }
		[JsonProperty("rewards")]
		public List<VOEventRewardTemplate> Rewards { get; set; }
		IEnumerable<VOEventRewardTemplate> ICurrencyCollectionEvent.Rewards { get { return Rewards; } }

		public override UnityEngine.Sprite GetIcon() {
			return IconUtils.GetIcon(CurrencyIcon);
		}
	}
}
