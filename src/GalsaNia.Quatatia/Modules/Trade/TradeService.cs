/*
 * Thin client for the remote trade service. Each public method builds a message, lets the matching
 * call object fill it, and queues it; cancel and decline also pass the offer id. Results arrive
 * later through each call's OnComplete event, which BaseTradeManager subscribes to. These methods
 * therefore return before any response exists.
 */
namespace GalsaNia.Quatatia.Modules.Trade
{
    using Helper;

    using Newtonsoft.Json.Linq;

    using Payment;


    using WebServices;

    using Core.WebServices;

    public class TradeService : BaseService
    {
        /// <summary>
        /// Public so managers can subscribe to OnComplete. The string passed to each constructor
        /// names the remote method under the trade service.
        /// </summary>
        public UpJsonCall<JToken> getTradeSlots;
        public UpJsonCall<JToken> cancelOffer;
        public UpJsonCall<JToken> getOffers;
        public UpJsonCall<GetInserPriceResponse> getInsertPrice;
        public UpJsonCall<JToken> declineOffer;

        public TradeService(IRemoteServices remoting)
            : base(remoting, "trade")
        {
            getTradeSlots = new UpJsonCall<JToken>(this, "getTradeSlots");
            cancelOffer = new UpJsonCall<JToken>(this, "cancelOffer");
            getOffers = new UpJsonCall<JToken>(this, "getOffers");
            getInsertPrice = new UpJsonCall<GetInserPriceResponse>(this, "getInsertPrice");
            declineOffer = new UpJsonCall<JToken>(this, "declineOffer");
        }

        public void GetTradeSlots()
        {
            var message = RemoteServices.CreateMessage();
            getTradeSlots.PrepareMessage(message);
            RemoteServices.QueueMessage(getTradeSlots, message);
        }

        public void CancelOffer(int offerId)
        {
            var message = RemoteServices.CreateMessage();
            cancelOffer.PrepareMessage(message, offerId);
            RemoteServices.QueueMessage(cancelOffer, message);
        }

        public void GetOffers()
        {
            var message = RemoteServices.CreateMessage();
            getOffers.PrepareMessage(message);
            RemoteServices.QueueMessage(getOffers, message);
        }

        public void GetInserPrice()
        {
            var message = RemoteServices.CreateMessage();
            getInsertPrice.PrepareMessage(message);
            RemoteServices.QueueMessage(getInsertPrice, message);
        }

        public void DeclineOffer(int offerId)
        {
            var message = RemoteServices.CreateMessage();
            declineOffer.PrepareMessage(message, offerId);
            RemoteServices.QueueMessage(declineOffer, message);
        }
    }

    /// <summary>
    /// Typed result of getInsertPrice. BaseTradeManager forwards its Identifier and Price in an
    /// InsertPriceReceivedMessage.
    /// </summary>
    public class GetInserPriceResponse
    {
        public VOPrice Price { get; set; }

        public string Identifier { get; set; }
    }
}
