/*
 * Drives the friends badge, which shows one number: unread messages plus pending friend invites
 * plus friend boosters the player has or could buy. The services are fetched in Awake, and four
 * message-bus events each update part of the sum. The last known message and invite counts and the
 * booster amount are cached in fields, so each handler can rebuild the total from the part that
 * changed. The badge is hidden when all three parts are zero.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Booster;
using GalsaNia.Quatatia.Modules.Friends.Messages;
using GalsaNia.Quatatia.Modules.Unlocking;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
    public class FriendUIInfos : MonoBehaviour
    {
        public GameObject MessagesAndInvitesDisplay;
        public Text MessagesAndInvitesAndBoosterCount;

        /// <summary>
        /// These caches hold the last counts seen from each event. Every handler uses them for the
        /// parts it did not receive itself.
        /// </summary>
        private int _oldMessagesCount;
        private int _oldInvitecount;
        private int _boosterAmount;
        private IBoosterManager _boosterManager;
        private IBalanceProvider _balance;
        private IUnlockManager _unlockManager;

        private void Awake()
        {
            var bus = ServiceLocator.Instance.GetService<IMessageBus>();
            _boosterManager = ServiceLocator.Instance.GetService<IBoosterManager>();
            _balance = ServiceLocator.Instance.GetService<IBalanceProvider>();
            _unlockManager = ServiceLocator.Instance.GetService<IUnlockManager>();

            bus.Subscribe<BoosterAmountChangedMessage>(OnBoosterAmountChanged);
            bus.Subscribe<BalanceChanged>(OnBalanceChanged);
            bus.Subscribe<FriendInvitesReceivedMessage>(OnInvitesReceived);
            bus.Subscribe<UnreadMessagesCountChangedMessage>(OnMessagesCountChanged);
        }

        private void OnBoosterAmountChanged(BoosterAmountChangedMessage obj)
        {
            UpdateBoosterAmount();
        }

        private void OnBalanceChanged(BalanceChanged obj)
        {
            UpdateBoosterAmount();
        }

        private void UpdateBoosterAmount()
        {
            // Make sure friend features is unlocked
            if (!_unlockManager.IsFeatureUnlocked(UnlockableFeature.Friends))
            {
                return;
            }

            uint balance = _balance.GetBalance(Currency.Friend_point);

            // The config value is the friend-point price of one booster. A value of 0 is treated
            // as "not purchasable" below, which avoids dividing by zero.
            int priceForFriendPoints = (int)Const.Get("friend_booster_price");

            _boosterAmount = 0;
            // The count of owned boosters is included even when the price is 0.
            _boosterAmount += _boosterManager.GetBoosterAmount("booster_friend");

            if (priceForFriendPoints != 0)
            {
                // Integer division counts whole boosters affordable with the friend-point balance.
                // For example, a balance of 250 at price 100 adds 2, so 3 owned boosters give 5.
                _boosterAmount += (int)balance / priceForFriendPoints;
            }

            // The badge sum is only written when at least one part is nonzero. Otherwise the badge
            // object is just hidden.
            if (_oldInvitecount == 0 && _oldMessagesCount == 0 && _boosterAmount == 0)
            {
                MessagesAndInvitesDisplay.SetActive(false);
            }
            else
            {
                MessagesAndInvitesDisplay.SetActive(true);
                MessagesAndInvitesAndBoosterCount.text = (_oldMessagesCount + _oldInvitecount + _boosterAmount).ToString();
            }
        }

        private void OnInvitesReceived(FriendInvitesReceivedMessage message)
        {
            // If the new invite count and both other parts are zero, the badge is hidden and the
            // cache is reset.
            if (message.Count == 0 && _oldMessagesCount == 0 && _boosterAmount == 0)
            {
                MessagesAndInvitesDisplay.SetActive(false);
                _oldInvitecount = message.Count;
            }
            else if (_oldInvitecount != message.Count)
            {
                MessagesAndInvitesDisplay.SetActive(true);
                MessagesAndInvitesAndBoosterCount.text = (_oldMessagesCount + message.Count + _boosterAmount).ToString();
                _oldInvitecount = message.Count;
            }
        }

        private void OnMessagesCountChanged(UnreadMessagesCountChangedMessage message)
        {        
            // Same pattern as OnInvitesReceived, with the roles of the message count and the
            // invite count swapped.
            if (message.Count == 0 && _oldInvitecount == 0 && _boosterAmount == 0)
            {
                MessagesAndInvitesDisplay.SetActive(false);
                _oldMessagesCount = message.Count;
            }
            else if (_oldMessagesCount != message.Count)
            {
                MessagesAndInvitesDisplay.SetActive(true);
                MessagesAndInvitesAndBoosterCount.text = (_oldInvitecount + message.Count + _boosterAmount).ToString();
                _oldMessagesCount = message.Count;
            }
        }
    }
}
