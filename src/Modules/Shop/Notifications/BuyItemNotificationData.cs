/*
 * Holds the input for the buy popup: item, maximum amount, seller, lock reason, optional price and
 * a callback. It is shown with the overlay and balance at normal priority.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Shop.Notifications
{
	public class BuyItemNotificationData : BaseNotificationData
	{
		/// <summary>
		/// True by default; product items then use the product card and a buy-limit clamp in
		/// BuyItemNotification.
		/// </summary>
		public bool UseProductView = true;

		public IShopItem Item { get; set; }

		public int MaxBuyAmount { get; set; }

		public string SellerId { get; set; }

		public ShopItemLockedReason LockedState { get; set; }

		/// <summary>
		/// Optional override; when null, BuyItemNotification falls back to Item.Price.
		/// </summary>
		public IBasePrice BasicPrice { get; set; }

		public BuyHandledCallback BuyCommandAddedCallback { get; set; }

		public override WindowMode WindowMode { get { return WindowMode.ShowOverlay | WindowMode.ShowBalance;} }

		public override PopupPriority Priority { get { return PopupPriority.PRIORITY_NORMAL; } }
	}
}
