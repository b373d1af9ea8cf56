/*
 * Announces that a shop item was bought, carrying the item and the amount, both set only in the
 * constructor.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Shop.Messages
{
	public class ShopItemBoughtMessage : MessageBase
	{
		public ShopItemBoughtMessage(object sender, IShopItem item, uint amount) : base(sender)
		{
			Item = item;
			Amount = amount;
		}

		public IShopItem Item { get; private set; }

		public uint Amount { get; private set; }
	}
}
