/*
 * Trade operations for one tradable type. Trade slots and open offers are refreshed on request.
 * Trade sends an offered and a requested item with an insert price, a slot type, a random trade
 * flag and a target friend. Offers can also be accepted, declined or cancelled.
 */
using System.Collections.Generic; 
using GalsaNia.Quatatia.Modules.Friends;
using GalsaNia.Quatatia.Payment;

namespace GalsaNia.Quatatia.Modules.Trade {
    public interface ITradeManager<TTradable> where TTradable : ITradable {
        IEnumerable<VOTradeSlot<TTradable>> TradeSlots { get; }
        IEnumerable<VOTradeOffer<TTradable>> Offers { get; }

        void RefreshTradeSlots();
        void RefreshOffers();
        void Trade(TTradable offer, TTradable request, IPrice insertPrice, string slotType, bool randomTrade, IFriend friend);
        void AcceptOffer(VOTradeOffer<TTradable> offer, IPrice insertPrice, string slotType);
        void DeclineOffer(VOTradeOffer<TTradable> offer);
        /// <summary>
        /// Cancelling takes only the offer id, while accept and decline take the whole offer.
        /// </summary>
        void CancelOffer(int offerId);
        void GetInsertPrice();
    }
}
