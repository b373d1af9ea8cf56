/*
 * Describes an event reward as a shop item. Its Json fields give the id, price, actions, buy limit
 * and an optional skin. The rest of IShopItem is answered with fixed values or taken from the
 * first action. The price is always in event currency, and the buy limit stays at BuyLimit
 * whatever the user level. The reward has no sell price, minimum level or category, and it is
 * never new or unlock-gated.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Events
{
	[System.Serializable]
	public class VOEventRewardTemplate : IShopItem
	{
		// Constructor:

		public VOEventRewardTemplate()
		{
		}


		// Public Methods:

		[JsonProperty("id")]
		public MongoId Id { get; set; }

		[JsonProperty("price")]
		public uint Price { get; set; }

		[JsonProperty("actions")]
		public List<IVisualizableAction> Actions { get; set; }

		[JsonProperty("buy_limit")]
		public int BuyLimit { get; set; }

		[JsonProperty("skin")]
		public string SkinOverride { get; set; }

        [JsonIgnore]
	    private IBasePrice _price;
        /// <summary>
        /// The price is built on first read and then reused, so it keeps the Price value seen at
        /// that moment.
        /// </summary>
        [JsonIgnore]
	    IBasePrice IShopItem.Price { get { return _price ?? (_price = new VOPrice(Price, Currency.Event)); } }

		[JsonIgnore]
		public uint SellPrice { get { return 0; } }

		[JsonIgnore]
		public int MinLevel { get { return 0; } }

		[JsonIgnore]
		public ShopItemType Type { get { return ShopItemType.Event; } }

		/// <summary>
		/// A non-empty SkinOverride picks the icon by name; otherwise the first action decides, so
		/// Actions must then hold at least one item or First throws.
		/// </summary>
		[JsonIgnore]
        public Sprite Icon { get{ return !string.IsNullOrEmpty(SkinOverride) ? IconUtils.GetIcon(SkinOverride) : Actions.First().GetIcon(); } }

		[JsonIgnore]
        public string Skin { get { return !string.IsNullOrEmpty(SkinOverride) ? SkinOverride : Actions.First().GetIconName(); } }

		[JsonIgnore]
		public float BuyLimitStart { get { return BuyLimit; } }

		[JsonIgnore]
		public float BuyLimitIncrease { get { return 0; } }

		[JsonIgnore]
		public int BuyLimitMax { get { return BuyLimit; } }

		[JsonIgnore]
		public bool UnlockRequired { get { return false; } }

		public int GetCurrentBuyLimit(int userLevel)
		{
			return BuyLimit;
		}

		[JsonIgnore]
		public IEnumerable<ShopCategory> Categories { get { return new ShopCategory[0]; } }

		/// <summary>
		/// The name and description come from the first action only, whatever other actions the
		/// reward grants.
		/// </summary>
		[JsonIgnore]
		public string Translation { get { return Actions.First().GetAmountWithName(); } }

		[JsonIgnore]
		public string DescriptionTranslation { get { return Actions.First().GetDescription(); } }

		[JsonIgnore]
		public bool IsNew { get { return false; } }

		[JsonIgnore]
		public bool IsSelected { get; set; }
	}
}
