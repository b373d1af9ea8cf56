/*
 * Carries a shop item to be bought; unlike most messages here, its Item can be reassigned.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Shop.Messages
{
	public class BuyItemMessage : MessageBase
	{
		public BuyItemMessage(object sender, IShopItem item) : base(sender)
		{
			Item = item;
		}

		public IShopItem Item { get; set; }

	}
}
