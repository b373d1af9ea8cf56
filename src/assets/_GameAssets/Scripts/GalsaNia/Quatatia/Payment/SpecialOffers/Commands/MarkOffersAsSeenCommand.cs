/*
 * Command that publishes a SpecialOffersChangedMessage for the given offers locally and sends the
 * offer objects to the server under "offers".
 */
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Payment.SpecialOffers
{
    public class MarkOffersAsSeenCommand : AbstractCommand
    {
        IEnumerable<VOSpecialOffer> _offers;

        public MarkOffersAsSeenCommand(IEnumerable<VOSpecialOffer> offers)
        {
            // The sequence is stored as given, not copied, so it is enumerated again when
            // publishing and again when sending.
            _offers = offers;
        }

        public override string CommandName
        {
            get { return "markOffersAsSeen"; }
        }

        protected override void ExecuteCommand()
        {
            _messageBus.Publish(new SpecialOffersChangedMessage(this, _offers));
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("offers", _offers);
        }
    }
}
