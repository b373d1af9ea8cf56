/*
 * Generic trade manager that turns TradeService calls into cached lists and bus messages.
 * InitializeSelf hooks handlers onto each service call's OnComplete event and DeInitializeSelf
 * removes them, so responses are handled only while the manager is initialized. The refresh
 * methods queue requests. Their handlers rebuild the slot or offer list from the JSON array, let
 * the subclass add tradable-specific data, and publish a change message. Cancel and decline first
 * show a yes/no popup and send the request only when yes is chosen, using an offer id kept in a
 * shared field.
 */
namespace GalsaNia.Quatatia.Modules.Trade
{
    using Core.Application;
    using Core.Messages;

    using Friends;

    using Notifications;
    using Notifications.Messages;

    using Payment;

    using Services;

    using WebServices;
    using static Core.WebServices.RemoteServices;

    using Messages;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    using System;
    using System.Collections.Generic;

    public abstract class BaseTradeManager<TTradable> : InitializableService, ITradeManager<TTradable> where TTradable : ITradable
    {
        private TradeService _service;

        /// <summary>
        /// Null until the first getTradeSlots response is handled. Each response replaces the whole
        /// list.
        /// </summary>
        private List<VOTradeSlot<TTradable>> _tradeSlots;

        protected IPaymentManager _payment;

        public IEnumerable<VOTradeSlot<TTradable>> TradeSlots
        {
            get { return _tradeSlots; }
        }

        /// <summary>
        /// Null until the first getOffers response is handled, and replaced as a whole on each
        /// response.
        /// </summary>
        private List<VOTradeOffer<TTradable>> _offers;

        public IEnumerable<VOTradeOffer<TTradable>> Offers
        {
            get { return _offers; }
        }

        public BaseTradeManager(TradeService service, IMessageBus bus, IPaymentManager payment)
            : base(bus)
        {
            _service = service;
            _payment = payment;
        }

        protected override void InitializeSelf()
        {
            // These subscriptions must match the removals in DeInitializeSelf one for one, or
            // responses keep reaching a de-initialized manager.
            _service.getTradeSlots.OnComplete += getTradeSlotsOnComplete;
            _service.cancelOffer.OnComplete += cancelOffer_OnComplete;
            _service.getOffers.OnComplete += getOffers_OnComplete;
            _service.getInsertPrice.OnComplete += getInsertPrice_OnComplete;
            _service.declineOffer.OnComplete += declineOffer_OnComplete;
        }

        protected override void DeInitializeSelf()
        {
            _service.getTradeSlots.OnComplete -= getTradeSlotsOnComplete;
            _service.cancelOffer.OnComplete -= cancelOffer_OnComplete;
            _service.getOffers.OnComplete -= getOffers_OnComplete;
            _service.getInsertPrice.OnComplete -= getInsertPrice_OnComplete;
            _service.declineOffer.OnComplete -= declineOffer_OnComplete;
        }

        public void RefreshTradeSlots()
        {
            _service.GetTradeSlots();
        }

        public void RefreshOffers()
        {
            _service.GetOffers();
        }

        public void Trade(TTradable offer, TTradable request, IPrice insertPrice, string slotType, bool randomTrade, IFriend friend)
        {
        }

        public void AcceptOffer(VOTradeOffer<TTradable> offer, IPrice insertPrice, string slotType)
        {
        }

        protected abstract Type GetTradeNotificationType();

        protected abstract void AppendTradeSlotInfos(JToken data, VOTradeSlot<TTradable> slot);

        /// <summary>
        /// Shared by DeclineOffer and CancelOffer and read later by the confirm callbacks. Only the
        /// id from the most recent request is sent when yes is chosen.
        /// </summary>
        private int _offerId;

        public void DeclineOffer(VOTradeOffer<TTradable> offer)
        {
            _offerId = offer.Id;

            var notifiationType = typeof(StandardNotification);
            // The no button has no callback, so refusing the popup sends nothing to the server.
            var buttons = new NotificationButton[] {
                new NotificationButton(Loca.Get("alert_button_yes"), OnDeclineConfirmed, NotificationButtonType.Standard),
                    new NotificationButton(Loca.Get("alert_button_no"), null, NotificationButtonType.Standard)
            };

            var config = new NotificationConfig(notifiationType, buttons, new StandardNotificationData()
                {
                    Title = Loca.Get("trade_decline_offer_confirm_headline"),
                    Content = Loca.Get("trade_decline_offer_confirm"),
                    Icon = "icon_attention"
                });

            // The decline request itself is sent only from OnDeclineConfirmed, after the user
            // picks yes.
            _bus.Publish(new ShowPopupMessage(this, config));
        }

        private void OnDeclineConfirmed(INotification notification)
        {
            _service.DeclineOffer(_offerId);
        }

        public void GetInsertPrice()
        {
            _service.GetInserPrice();
        }

        public void CancelOffer(int offerId)
        {
            _offerId = offerId;

            var notifiationType = typeof(StandardNotification);
            var buttons = new NotificationButton[] {
                new NotificationButton(Loca.Get("alert_button_yes"), onCancelConfirmed, NotificationButtonType.Standard),
                    new NotificationButton(Loca.Get("alert_button_no"), null, NotificationButtonType.Standard)
            };

            var config = new NotificationConfig(notifiationType, buttons, new StandardNotificationData()
                {
                    Title = Loca.Get("trade_cancel_offer_confirm_headline"),
                    Content = Loca.Get("trade_cancel_offer_confirm_text"),
                    Icon = "icon_attention"
                });

            _bus.Publish(new ShowPopupMessage(this, config));
        }

        private void onCancelConfirmed(INotification notification)
        {
            _service.CancelOffer(_offerId);
        }

        private void getTradeSlotsOnComplete(JToken response)
        {
            _tradeSlots = new List<VOTradeSlot<TTradable>>();

            foreach (var slot in response)
            {
                // Each array element is deserialized on its own. The subclass then reads extra
                // tradable data from the same raw token.
                VOTradeSlot<TTradable> vo = Converter.DeserializeObject<VOTradeSlot<TTradable>>(slot.ToString(Formatting.None));

                AppendTradeSlotInfos(slot, vo);


                if (vo.Offer != null)
                {
                    // After deserialization, the offer's Id is overwritten with the slot-level
                    // trade_offer_id value.
                    vo.Offer.Id = slot.Value<int>("trade_offer_id");
                }

                _tradeSlots.Add(vo);
            }

            _bus.Publish(new TradeSlotsChangedMessage(this));
        }

        private void cancelOffer_OnComplete(JToken response)
        {
            // Only a response whose success field is true restores the offer and announces the
            // cancellation. Otherwise nothing is published.
            if (response.Value<bool>("success"))
            {
                RestoreTradeOffer(response);

                _bus.Publish(new TradeOfferCanceledMessage(this));
            }
        }

        private void getOffers_OnComplete(JToken data)
        {
            _offers = new List<VOTradeOffer<TTradable>>();

            foreach (var offerData in data)
            {
                VOTradeOffer<TTradable> voOffer = Converter.DeserializeObject<VOTradeOffer<TTradable>>(offerData.ToString(Formatting.None));

                AppendTradeOfferInfos(offerData, voOffer);

                _offers.Add(voOffer);
            }

            _bus.Publish(new TradeOffersChangedMessage(this));
        }

        private void getInsertPrice_OnComplete(GetInserPriceResponse response)
        {
            // Passes the identifier and price on unchanged to whoever waits for the GetInsertPrice
            // result.
            _bus.Publish(new InsertPriceReceivedMessage(this, response.Identifier, response.Price));
        }

        private void declineOffer_OnComplete(JToken response)
        {
            // Published for every completed decline response. Unlike cancel, the response content
            // is not checked.
            _bus.Publish(new TradeOfferDeclinedMessage(this));
        }

        protected abstract void RestoreTradeOffer(JToken data);

        protected abstract void AppendTradeOfferInfos(JToken data, VOTradeOffer<TTradable> offer);
    }
}
