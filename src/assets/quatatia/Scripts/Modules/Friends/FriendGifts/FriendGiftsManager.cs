/*
 * Tracks gifts that friends sent to the user, and the user's own pending gift choices. Received
 * gift lists from friend news go into the warehouse at once and are buffered in _receivedGifts.
 * GetPreviews turns that buffer into one popup preview, and closing that popup calls
 * CollectFriendGifts. Pending selections come from FriendsInfo or AddNewGiftSelection, and each
 * one opens a choose-gift popup. ChooseFriendGift runs the command and then drops the selection.
 * Initialize must run before any other call, because it creates the buffer and registers this
 * object as a preview handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Messages;

using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Notifications.Preview;
using GalsaNia.Quatatia.Services;

using GalsaNia.Quatatia.Modules.Friends.Backend;
using GalsaNia.Quatatia.User.Level;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;

namespace GalsaNia.Quatatia.Modules.Friends.FriendGifts
{
    public class FriendGiftsManager : IFriendGiftsManager, IPopupPreviewHandler
    {
        private IMessageBus _bus;
        private IProductManager _productManager;
        /// <summary>
        /// Gift lists that have been received but not yet collected. The list is null until
        /// Initialize, so every method that reads it depends on Initialize having run.
        /// </summary>
        private List<VOFriendGiftList> _receivedGifts;
        private IPopupPreviewManager _previewManager;
        private IFriendsManager _friends;
        private IUserLevelProvider _levelProvider;

        public FriendGiftsManager(IMessageBus messageBus, IFriendsManager friends, IProductManager productManager, IPopupPreviewManager previewManager, IUserLevelProvider levelProvider)
        {
            _bus = messageBus;
            _friends = friends;
            _productManager = productManager;
            _previewManager = previewManager;
            _levelProvider = levelProvider;
        }

        public void Initialize()
        {
            // GetPreviews reads this list, so it is created before the handler is registered and
            // previews are updated.
            _receivedGifts = new List<VOFriendGiftList>();
            _previewManager.RegisterPreviewHandler(this);
            _previewManager.UpdatePreviews();
            // Opens a choose-gift popup for each selection that is already pending, but only if
            // user data has already arrived.
            FriendInfoChanged();
        }

        public void DeInitialize()
        {
        }

        public void FriendNewsReceived(GetFriendNewsResponse result)
        {
            // The Any check skips both the warehouse loop and the preview refresh when the news
            // carries no gifts.
            if (result.ReceivedGifts.Any())
            {
                foreach (var friendGift in result.ReceivedGifts)
                {
                    // ProductIds and UserProductIds are paired by index. For example, ProductIds
                    // ["a","b"] with UserProductIds [u1,u2] adds a with u1 and b with u2, so
                    // UserProductIds needs at least as many entries as ProductIds.
                    for (int j = 0; j < friendGift.ProductIds.Length; j++)
                    {
                        var userProductId = friendGift.UserProductIds[j];
                        var productId = friendGift.ProductIds[j];

                        // Gifts are added to the warehouse with the default amount on arrival,
                        // before the user has seen them in a popup.
                        _productManager.GetWarehouse().AddProduct(productId, userProductId: userProductId);
                    }
                }
                _receivedGifts.AddRange(result.ReceivedGifts);
                _previewManager.UpdatePreviews();
            }
        }

        /// <summary>
        /// Runs from Initialize and on every user-data update, so a selection that is still pending
        /// raises its popup again each time.
        /// </summary>
        public void FriendInfoChanged()
        {
            if (_friends.FriendsInfo == null)
                return;

            foreach (var pendingGift in _friends.FriendsInfo.PendingFriendGifts)
            {
                ShowNotification(pendingGift);
            }
        }


        public string[] RollFriendGifts(int level)
        {
            List<IProductTemplate> possibleGifts = new List<IProductTemplate>();
            foreach (var product in _productManager.GetTemplates())
            {
                // A template qualifies when InFriendGift is set and its MinLevel is no higher than
                // the level plus the friend_gift_level_range constant. For example, with level 5
                // and a range of 2, MinLevel 7 qualifies and MinLevel 8 does not.
                if(product.InFriendGift && product.MinLevel <= level + Services.Const.Get("friend_gift_level_range"))     
                {
                    possibleGifts.Add(product);
                }
            }
            
            // Three draws are made. Each draw takes an index from UpRand.Get over the current
            // candidate count and then removes that candidate, so the three ids are distinct
            // templates.
            string[] selectedIds = new string[3];
            for (int i = 0; i < 3; i++)
            {
                var possibleCount = possibleGifts.Count;
                var giftId = UpRand.Get(possibleCount);

                var selected = possibleGifts.ElementAt(giftId);
                possibleGifts.RemoveAt(giftId);
                selectedIds[i] = selected.Id;
            }

            return selectedIds;
        }

        /// <summary>
        /// Appends to the pending list in FriendsInfo, so FriendsInfo must already be set. The
        /// choose popup opens immediately.
        /// </summary>
        public void AddNewGiftSelection(VOFriendGiftSelection gift)
        {
            _friends.FriendsInfo.PendingFriendGifts.Add(gift);
            ShowNotification(gift);
        }

        private void ShowNotification(VOFriendGiftSelection gift)
        {
            // The choose popup is given an empty button array.
            var config = new NotificationConfig(typeof(ChooseFriendGiftNotification),
                new NotificationButton[] { }, new ChooseFriendGiftNotificationData() {Selection = gift });

            _bus.Publish(new ShowPopupMessage(this, config));
        }

        public IEnumerable<IPopupPreview> GetPreviews()
        {
            // Yields at most one preview, which bundles every buffered list. ToList copies the
            // buffer, so later changes to the buffer do not change the popup's data.
            if (_receivedGifts.Count() > 0)
            {
                var config = new NotificationConfig(typeof(FriendGiftsReceivedNotification),
                    new NotificationButton[] { new NotificationButton(Loca.Get("alert_button_ok")) },
                    new FriendGiftsReceivedNotificationData() { Gifts = _receivedGifts.ToList() });

                yield return new VOPopupPreview("geschenke_blau", config, false);
            }
        }

        /// <summary>
        /// The command runs before the selection leaves the pending list, and previews are
        /// refreshed afterwards.
        /// </summary>
        public void ChooseFriendGift(VOFriendGiftSelection selection, string productId)
        {
            ChooseFriendGiftCommand command = new ChooseFriendGiftCommand(selection, productId);
            command.Execute();

            // 0565 - remove selection
            _friends.FriendsInfo.PendingFriendGifts.Remove(selection);
            _previewManager.UpdatePreviews();
        }

        public void CollectFriendGifts(IEnumerable<VOFriendGiftList> gifts)
        {
            foreach (var friendGift in gifts)
            {
                for (int j = 0; j < friendGift.ProductIds.Length; j++)
                {
                    var userProductId = friendGift.UserProductIds[j];
                    var productId = friendGift.ProductIds[j];

                    //The gifts are already added to the warehouse when we receive them
                    _productManager.GetWarehouse().AddProduct(productId, amount: 0,
                        userProductId: userProductId);
                }
            }

            // The buffer is cleared only when the collected lists equal it element by element and
            // in the same order under GiftListComparer. If a gift arrived while the popup was
            // open, the whole buffer is kept.
            if (gifts.SequenceEqual(_receivedGifts, new GiftListComparer()))
            {
                _receivedGifts.Clear();
            }

            _previewManager.UpdatePreviews();
        }

        /// <summary>
        /// Matches on sender name and returns true at the first buffered list from that friend.
        /// </summary>
        public bool FriendHasGift(IFriend friend)
        {
            foreach (var gift in _receivedGifts)
            {
                if (gift.UserName == friend.Name)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Moves this friend's lists out of the buffer and into a popup of their own. Nothing is
        /// published when the friend has no buffered gifts.
        /// </summary>
        public void CollectGiftsOfFriend(IFriend friend)
        {
            var gifts = _receivedGifts.Where(e => e.UserName == friend.Name).ToList();
            if (gifts.Count > 0)
            {
                var config = new NotificationConfig(typeof(FriendGiftsReceivedNotification),
                    new NotificationButton[] { new NotificationButton(Loca.Get("alert_button_ok")) },
                    new FriendGiftsReceivedNotificationData() { Gifts = gifts});

                _receivedGifts.RemoveAll(e => e.UserName == friend.Name);
                _bus.Publish(new ShowPopupMessage(this, config));
            }
        }


        /// <summary>
        /// Two lists count as equal when their invite ids match and their product ids match in
        /// count and order. User product ids and user names are not compared.
        /// </summary>
        internal class GiftListComparer : IEqualityComparer<VOFriendGiftList>
        {
            public bool Equals(VOFriendGiftList x, VOFriendGiftList y)
            {
                if (x.InviteId != y.InviteId)
                    return false;

                if (x.ProductIds.Count() != y.ProductIds.Count())
                    return false;

                for (int i = 0; i < x.ProductIds.Count(); i++)
                {
                    if (x.ProductIds[i] != y.ProductIds[i])
                        return false;
                }

                return true;
            }

            public int GetHashCode(VOFriendGiftList obj)
            {
                return obj.GetHashCode();
            }
        }
    }
}
