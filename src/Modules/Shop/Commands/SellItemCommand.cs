/*
 * Sells a number of shop items and credits the player with their sell price. ExecuteCommand asks
 * the shop manager for the unit sell price of the item, or of one specific owned item, and
 * multiplies it by the amount. It publishes a collect effect that flies currency to the balance
 * widget, and the balance only changes in that effect's done callback. The command also raises an
 * "<id>_sold" statistic and sends the shop type, item id and amount.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Interfaces;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.UserProductInfo;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Shop.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.User.Level;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using UnityEngine;
using GalsaNia.Core.Service;

namespace GalsaNia.Quatatia.Modules.Shop.Commands {

	public abstract class SellItemCommand : AbstractCommand
	{
		protected IShopItem _item;
		protected IBalanceProvider _balance;
		protected IPrice _modifiedPrice;
		protected uint _amount;
		protected string _buyerId;
		private MongoId _userItemId;
		private IShopManager _shop;

		/// <summary>
		/// userItemId is optional and is only forwarded to GetSellPrice to price one particular
		/// owned item.
		/// </summary>
		public SellItemCommand(IShopItem item, uint amount, MongoId userItemId = null)
		{
			_item = item;
			_amount = amount;
			_userItemId = userItemId;
			_balance = ServiceLocator.Instance.GetService<IBalanceProvider>();
			_shop = ServiceLocator.Instance.GetService<IShopManager>();
		}

		public override string CommandName
		{
			get { return "sellItem"; }
		}

		protected override void ExecuteCommand()
		{
			// Example: a unit sell price of 15 with an amount of 4 gives 60, which is then cast to
			// int for the effect and the balance change.
			var price = _shop.GetSellPrice(_item, _userItemId).Amount*_amount;
			
			var effect = new CollectEffect(IconUtils.GetIcon("icon_currency_default"), new Vector3(0.5f, 0.5f), BalanceWidget.Instance.DEFAULT_DROP_LOCATION, (int)price, true, "DroppedResourceEffect");
			// The credit waits until the effect reports it is done, so the balance updates as the
			// currency lands.
			effect.SetOnDoneCallback(() => {
				_balance.UpdateBalance(new BalanceChange((int)price));
			});

			_messageBus.Publish(new EffectMessage(this, effect));

			// now track the sell items in statistics
			_statistics.IncrementStat(_item.Id + "_sold", _amount);

		}

		protected override void AddTransferData(Dictionary<string, object> data)
		{
			data.Add("shop_type", _item.Type);
			data.Add("id", _item.Id);
			data.Add("amount", _amount);
		}
	}
}
