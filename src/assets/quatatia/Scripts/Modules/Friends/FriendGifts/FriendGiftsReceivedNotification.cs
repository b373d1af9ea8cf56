/*
 * A popup that lists every product from a set of received gift lists as swipeable cards, and hands
 * that set back to the gift manager when it closes. ProcessData stores the lists and builds the
 * list provider on its first call. Init expands the lists into one FriendGift per product id and
 * pushes them into the list. OnClosed passes the same lists to CollectFriendGifts. Init relies on
 * ProcessData having run first, because it reads both the stored lists and the provider.
 */
using System.Collections.Generic;

using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Friends.FriendGifts
{
    public class FriendGiftsReceivedNotification : AbstractNotification<FriendGiftsReceivedNotificationData>
    {
        public SwipeListConfig GiftListConfig;
        private SwipeListContentProvider<FriendGiftViewModel, FriendGift> _giftlistProvider;
        private IProductManager _productManager;
        private IEnumerable<VOFriendGiftList> _giftList;
        private IFriendGiftsManager _friendGifts;

        protected override void registerServices()
        {
            base.registerServices();
            _productManager = _serviceLocator.GetService<IProductManager>();
            // The gift manager is not a service of its own here; it is reached through the friends
            // manager's Gifts property.
            _friendGifts = _serviceLocator.GetService<IFriendsManager>().Gifts;
        }

        protected override void ProcessData(FriendGiftsReceivedNotificationData data)
        {
            // The provider is built once and then reused if the popup receives data again.
            if (_giftlistProvider == null)
            {
                _giftlistProvider = new SwipeListContentProvider<FriendGiftViewModel, FriendGift>(GiftListConfig)
                {
                    UpdateDelegate = UpdateCard,
                    ResetDelegate = ResetCard,
                };
            }

            _giftList = data.Gifts;
        }

        private void UpdateCard(FriendGiftViewModel comp, FriendGift data, int index)
        {
            // Assigning Gift redraws the card, and assigning null in ResetCard hides it.
            comp.Gift = data;
        }

        private void ResetCard(FriendGiftViewModel comp, int index)
        {
            comp.Gift = null;
        }

        protected override void Init()
        {
            base.Init();

            var giftData = new List<FriendGift>();
            foreach (var gift in _giftList)
            {
                // A list from one sender with product ids ["x","y"] produces two cards, and both
                // are labelled with that sender's name.
                foreach (var productId in gift.ProductIds)
                {
                    giftData.Add(new FriendGift() { UserName = gift.UserName, Product = _productManager.GetTemplate(productId) });
                }
            }

            _giftlistProvider.UpdateData(giftData);
            GiftListConfig.UpdateDataProvider(_giftlistProvider);
        }
        
        public override void OnClosed()
        {
            base.OnClosed();
            // Collection runs after the base close logic and uses the same list that ProcessData
            // stored.
            _friendGifts.CollectFriendGifts(_giftList);
        }
    }
}
