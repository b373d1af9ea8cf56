/*
 * Signals that new shop items exist and carries no data beyond its sender.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Shop
{
	public class NewShopItemsMessage : MessageBase
	{

		public NewShopItemsMessage(object sender) : base(sender) { }
	}
}
