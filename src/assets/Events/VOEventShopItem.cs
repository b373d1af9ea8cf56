/*
 * Describes one item of an event shop as read from Json: its id, the reward actions it grants
 * (under the key "rewards") and its price. EventShopItemViewModel displays these fields.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Events
{
	public class VOEventShopItem
	{
		// Constructor:

		public VOEventShopItem()
		{
		}


		// Public Methods:

		[JsonProperty("id")]
		public MongoId Id { get; set; }

		[JsonProperty("rewards")]
		public List<IVisualizableAction> Actions { get; set; }

		[JsonProperty("price")]
		public VOPrice BasePrice { get; set; }
	}
}
