/*
 * Carries the list of active special offers and its sender over the message bus when that list
 * changes.
 */
using System.Collections.Generic;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Payment.SpecialOffers
{
	public class SpecialOffersChangedMessage : MessageBase
	{	
		public SpecialOffersChangedMessage(object sender, IEnumerable<VOSpecialOffer> offers)
		: base(sender)
		{
			Offers = offers;
		}
		
		public IEnumerable<VOSpecialOffer> Offers { get; private set; }
	}
}
