/*
 * Runs the friends window. It lays out a paged swipe list of friend slots (filled, recently
 * deleted, open, closed) and keeps a details panel showing one selected friend. Init shows a
 * waiting indicator and asks the friends manager to refresh. The list is built only when a
 * FriendsChangedMessage arrives: the slots are rebuilt, the previous page is restored and a friend
 * is picked for the details panel. Removals, invites and received invites remember the current
 * page and start another refresh. Payment actions (help all friends, extend slots) go through
 * confirmation popups and then run a payment command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.Modules.Friends.Messages;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Shop.Messages;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Input.DragDrop;
using GalsaNia.Quatatia.Modules.Friends.Payment;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
    public class FriendsWindow : BaseWindow<FriendsWindowAction>
    {
        public SwipeListConfig SwipeListConfig;
        public GameObject WaitingForServer;

        public FriendDetails Details;
        public Button HandleAllFriends;
        public Hints.HintViewModel Hint;

        private IFriendsManager _manager;
        /// <summary>
        /// Holds the slot data and fills the pooled FriendViewModel components of the swipe list
        /// through UpdateFriendSlot and ResetFriendSlot.
        /// </summary>
        private SwipeListContentProvider<FriendViewModel, FriendSlot> _pageContentProvider;
        /// <summary>
        /// This is the number of accepted friends not yet helped. It decides whether the help-all
        /// button can be pressed.
        /// </summary>
        private int _handleAllFriendsCount;

        private ILocalization _loca;
        private IUserManager _userManager;
        private ISettingsManager _settingsManager;
        private IProductManager _products;
        private IPaymentManager _paymentManager;

        /// <summary>
        /// This is a copy of the last friend list from FriendsChangedMessage. It stays null until
        /// the first such message.
        /// </summary>
        private List<IFriend> _friends;

        /// <summary>
        /// The page shown before a refresh started, restored once the new data arrives.
        /// </summary>
        private int _currentPageIndex;

        private enum WindowState : int
        {
            Friends,
            Blocked,
        };

        public override void OnAwake()
        {
            base.OnAwake();

            // Creating the provider only once keeps the same instance, and its delegates, if
            // OnAwake runs again.
            if (_pageContentProvider == null)
            {
                _pageContentProvider =
                    new SwipeListContentProvider<FriendViewModel, FriendSlot>(SwipeListConfig)
                    {
                        UpdateDelegate = UpdateFriendSlot,
                        ResetDelegate = ResetFriendSlot
                    };
            }
        }

        protected override void registerServices()
        {
            base.registerServices();

            _loca = _serviceLocator.GetService<ILocalization>();
            _manager = _serviceLocator.GetService<IFriendsManager>();
            _userManager = _serviceLocator.GetService<IUserManager>();
            _settingsManager = _serviceLocator.GetService<ISettingsManager>();
            _products = _serviceLocator.GetService<IProductManager>();
            _paymentManager = _serviceLocator.GetService<IPaymentManager>();
        }

        protected override void Init()
        {
            base.Init();

            // The list starts empty and the swipe list stays hidden behind WaitingForServer until
            // OnFriendsChanged delivers real data.
            _pageContentProvider.UpdateData(new List<FriendSlot>());
            SwipeListConfig.UpdateDataProvider(_pageContentProvider);

            // Subscriptions registered for cleanup are released by the base window, so
            // re-initialising does not pile up handlers.
            AddSubscribtionForCleanup(_bus.Subscribe<FriendsChangedMessage>(OnFriendsChanged));
            AddSubscribtionForCleanup(_bus.Subscribe<FriendRemovedMessage>(OnFriendRemoved));
            AddSubscribtionForCleanup(_bus.Subscribe<FriendInvitedMessage>(OnFriendInvited));
            AddSubscribtionForCleanup(_bus.Subscribe<FriendMessagesReceivedMessage>(OnMesssagesReceived));
            AddSubscribtionForCleanup(_bus.Subscribe<FriendInvitesReceivedMessage>(OnInvitesReceived));

            SwipeListConfig.gameObject.SetActive(false);
            WaitingForServer.gameObject.SetActive(true);
            Details.Friend = null;
            _currentPageIndex = 0;
            _manager.RefreshFriends();

            // A player whose user name is not validated is asked to change it first.
            // OnChangeUserNotificationClosed closes the window if they do not.
            if (!_settingsManager.Settings.UsernameValidated)
            {
                var notificationConfig = new NotificationConfig(typeof(ChangeUserNameNotification), new NotificationButton[]
                {
                },
                    new StandardNotificationData()
                    {
                        Title = _loca.GetString("popup_change_name_title"),
                        OnClose = OnChangeUserNotificationClosed,
                        Content = _loca.GetString("popup_change_user_name_description"),
                    }
                );

                _bus.Publish<ShowPopupMessage>(new ShowPopupMessage(this,
                    notificationConfig));
            }
        }

        private void OnChangeUserNotificationClosed(INotification notification)
        {
            // The cast assumes the closed popup is the ChangeUserNameNotification set up in Init.
            if (!((notification as ChangeUserNameNotification).UserNameChanged))
            {
                OnCloseClicked();
            }
        }

        public void ShowShop()
        {
            _bus.Publish<Navigate>(new Navigate(this, typeof(ShopWindow), NavigateAction.Show,
                                            WindowMode.ShowBalance | WindowMode.ShowAdvisor));
        }

        public void AcceptFriendInvite(IFriend friend)
        {
            _manager.Invites.AcceptInvite(friend);
        }

        public void DeleteInvite(IFriend friend)
        {
            _manager.Invites.DeleteInvite(friend);
        }

        public void OnVisitFriend()
        {
            if (Details.Friend != null)
            {
                VisitFriend(Details.Friend);
            }
        }

        public void VisitFriend(IFriend friend)
        {
            _manager.Visits.VisitFriend(friend);
            OnCloseClicked();
        }

        public void ShowMessages(IFriend friend)
        {
            Details.Friend = friend;
            Details.ShowMessages();
        }

        public void OnCompleteAllJobs()
        {
            // The predicate matches the one in RefreshFriendSlots: accepted friends whose relation
            // shows no help yet. The count is passed to the command, presumably for pricing.
            var friendsToHelp = (uint)_friends.Where(each => each.State == FriendState.Accepted && !each.Relation.HelpedFriend(each.Id)).Count();
            var option = _paymentManager.GetBuyOption("complete_all_friend_jobs");
            var cmd = new CompleteAllFriendJobsRequestCommand(_friends, option, friendsToHelp);

            cmd.ShowConfirmationPopup(Services.Loca.Get("popup_help_all_friends_title"), 
                                    Services.Loca.Get("popup_help_all_friends_content"), 
                                        (_) => 
                                        {
                                            // Runs only after confirmation. The button is turned
                                            // off, the payment request runs, and then the slots
                                            // are rebuilt from the cached _friends list.
                                            HandleAllFriends.interactable = false;
                                            _paymentManager.ExecuteRequest(cmd);
                                            RefreshFriendSlots(_friends);
                                            Details.Friend = Details.Friend;
                                        },
                                        "2_hearts_pink");
        }

        public void OnSlotClicked(FriendViewModel vm)
        {
            // Open slots start an invite, and closed slots offer to buy more friend slots. Any
            // other slot selects its friend for the details panel, but only once the friendship is
            // accepted.
            if (vm.FriendSlot.State == FriendSlotState.Open)
            {
                _manager.Invites.OpenFriendInvite();
            }
            else if (vm.FriendSlot.State == FriendSlotState.Closed)
            {
                var cmd = new ExtendMaxFriendSlotsCommand(_manager.FriendsInfo,_paymentManager.GetBuyOption("extend_max_friends"));

                cmd.ShowConfirmationPopup(Services.Loca.Get("friend_window_extend_popup_title"), 
                                    Services.Loca.Get("friend_window_extend_popup_content"), 
                                        (_) => { _paymentManager.ExecuteRequest(cmd); _manager.RefreshFriends(); },
                                        "berateradon");
            }
            else if (vm.FriendSlot.Friend != null && vm.FriendSlot.Friend.State == FriendState.Accepted)
            {
                Details.Friend = vm.FriendSlot.Friend;
            }
        }

        public void OnEmptySlotClicked(GameObject go)
        {
            // This uses reflection to find a public method named OpenFriendInvite on the manager's
            // runtime type and calls it with no arguments. If there is no such method, GetMethod
            // returns null and the call throws.
            _manager.GetType().GetMethod("OpenFriendInvite").Invoke(_manager, null);
        }

        public void OnRemoveClicked(FriendViewModel vm)
        {
            if (vm.FriendSlot.Friend == null)
            {
                return;
            }

            string title = null;
            string text = null;

            // Only accepted friends and invites sent by the user get a confirmation. Any other
            // state leaves title and text null, so no popup is shown.
            if (vm.FriendSlot.Friend.State == FriendState.Accepted)
            {
                title = _loca.GetString("friend_delete_friend_notification_title");
                text = _loca.GetString("friend_delete_friend_notification_text", "user", vm.FriendSlot.Friend.Name.ReplaceHtmlChars());
            }
            else if (vm.FriendSlot.Friend.State == FriendState.UserInvited)
            {
                title = _loca.GetString("friend_delete_friend_invite_notification_title");
                text = _loca.GetString("friend_delete_friend_invite_notification_text", "user", vm.FriendSlot.Friend.Name.ReplaceHtmlChars());
            }

            if (title != null && text != null)
            {
                NotificationConfig noti = new NotificationConfig(
                        typeof(StandardNotification),
                        new NotificationButton[]
                        {
                                new NotificationButton(_loca.GetString("alert_button_yes"), OnDeleteConfirmed, NotificationButtonType.Standard),
                                new NotificationButton(_loca.GetString("alert_button_no"), null, NotificationButtonType.Standard),
                        },
                        new FriendNotificationData()
                        {
                                Title = title,
                                Content = text,
                                Friend = vm.FriendSlot.Friend,
                                Icon = "berateradon",
                        });

                // The friend travels inside FriendNotificationData, so OnDeleteConfirmed can read
                // it back when "yes" is pressed. "No" has no callback.
                _bus.Publish<ShowPopupMessage>(new ShowPopupMessage(this, noti));
            }
        }

        public void ToggleFriendFeature()
        {
        }

        private void RefreshFriendSlots(IEnumerable<IFriend> friends)
        {
            // Slots follow the order defined by FriendComparer. The sorted sequence is lazy and is
            // enumerated several times below.
            friends = friends.OrderBy((e) => e, new FriendComparer());

            // update button state
            _handleAllFriendsCount = friends.Where(each => each.State == FriendState.Accepted && !each.Relation.HelpedFriend(each.Id)).Count();
            if (HandleAllFriends != null)
            {
              HandleAllFriends.interactable = _handleAllFriendsCount > 0;
            }

            var slots = new List<FriendSlot>();

            foreach (var friend in friends)
            {
                // A deleted friend keeps a Deleted slot for 86400 seconds (one day) after
                // deletion, then shows as an Open slot. Every other state shows as Filled.
                if (friend.State != FriendState.Deleted)
                {
                    slots.Add(new FriendSlot(FriendSlotState.Filled, friend));
                }
                else if (friend.Relation.Deleted.DateTime.AddSeconds(86400.0f).GetRemainingSeconds() <= 0)
                {
                    slots.Add(new FriendSlot(FriendSlotState.Open, null));
                }
                else
                {
                    slots.Add(new FriendSlot(FriendSlotState.Deleted, friend));                 
                }
            }

            // The friend count includes deleted entries, so they use up capacity. For example, 10
            // max slots and 7 entries give 3 extra open slots. A negative result adds none.
            var reamaining = _manager.FriendsInfo.MaxFriendSlots - friends.Count();
            for (int i = 0; i < reamaining; ++i)
            {
                slots.Add(new FriendSlot(FriendSlotState.Open, null));
            }

            // When the slot total is a multiple of 6 (including 0), one Closed slot is added for
            // buying more. For example, 12 slots get a 13th, Closed slot, while 11 slots get none.
            var row = slots.Count() % 6;
            if (row == 0)
            {
                slots.Add(new FriendSlot(FriendSlotState.Closed, null));
            }

            _pageContentProvider.UpdateData(slots);
            SwipeListConfig.UpdateDataProvider(_pageContentProvider);
        }

        /// <summary>
        /// Called by the content provider for each visible view model. The unread flag is only
        /// checked for slots that hold a friend.
        /// </summary>
        private void UpdateFriendSlot(FriendViewModel vm, FriendSlot data, int index)
        {
            vm.FriendSlot = data;

            if (data.Friend != null)
            {
                vm.HasUnreadMessages = _manager.Messages.FriendHasUnreadMessages(data.Friend);
            }
        }

        /// <summary>
        /// A pooled view model without data shows as a Closed slot with the slot-extension price
        /// attached.
        /// </summary>
        private void ResetFriendSlot(FriendViewModel vm, int index)
        {
            vm.UnlockPrice = _paymentManager.GetBuyOption("extend_max_friends");
            vm.FriendSlot = new FriendSlot(FriendSlotState.Closed, null);
        }

        private void OnFriendsChanged(FriendsChangedMessage msg)
        {
            _friends = msg.Friends.ToList();

            RefreshFriendSlots(msg.Friends);
            SwipeListConfig.gameObject.SetActive(true);
            WaitingForServer.gameObject.SetActive(false);

            // The page is restored before selection, because the lookups below only search the
            // components of the current page.
            _pageContentProvider.JumpToPage(_currentPageIndex);

            // get selected friend.
            IFriend selectedFriend = null;

            // use last selected friend.
            if (Details.Friend != null)
            {
                // The selection order is: first the previously shown friend, if they are still on
                // this page; then the friend requested by the window action; then whatever the
                // first slot of the page holds.
                var friendViewModel = _pageContentProvider.GetComponentsForCurrentPage().FirstOrDefault(e => e.FriendSlot.Friend != null && e.FriendSlot.Friend.Id == Details.Friend.Id);
                if (friendViewModel != null)
                {
                    selectedFriend = friendViewModel.FriendSlot.Friend;
                }
            }

            // show friend from action.
            if (selectedFriend == null && _windowAction != null && _windowAction.SelectedFriend != null)
            {
                selectedFriend = _friends.FirstOrDefault(e => e.Id == _windowAction.SelectedFriend.Id);
                // The requested friend is cleared after use, so later refreshes do not jump back
                // to it.
                _windowAction.SelectedFriend = null;
            }

            if (selectedFriend == null)
            {
                // First() throws if the page has no components. The first slot may also be open or
                // closed, which leaves the details panel with a null friend.
                var firstPage = _pageContentProvider.GetComponentsForCurrentPage().First();
                selectedFriend = firstPage.FriendSlot.Friend;
            }

            Details.Friend = selectedFriend;

            // The messages view stays open across refreshes if it was already showing, or if the
            // window action asked for it.
            if ((_windowAction != null && _windowAction.ShowMessages) || Details.Messages.gameObject.activeInHierarchy)
            {
                Details.ShowMessages();
            }
            else
            {
                Details.ShowInfos();
            }
        }

        private bool FindSelectedFriend(FriendSlot data)
        {
            // Matches by Id rather than by reference, because a refresh produces new friend
            // objects.
            return data.Friend != null && Details.Friend != null && data.Friend.Id == Details.Friend.Id;
        }

        private void OnDeleteConfirmed(INotification notification)
        {
            var data = notification.GetData() as FriendNotificationData;
            // The same DeleteInvite call is used for both accepted friends and invites.
            _manager.Invites.DeleteInvite(data.Friend);
        }

        private void OnFriendRemoved(FriendRemovedMessage msg)
        {
            RefreshFriends();
        }

        private void OnFriendInvited(FriendInvitedMessage msg)
        {
            RefreshFriends();
        }

        private void OnInvitesReceived(FriendInvitesReceivedMessage msg)
        {
            RefreshFriends();
        }

        private void RefreshFriends()
        {
            // The page index is saved before hiding the list, so OnFriendsChanged can return to
            // the same page.
            _currentPageIndex = _pageContentProvider.CurrentPageIndex;
            SwipeListConfig.gameObject.SetActive(false);
            WaitingForServer.gameObject.SetActive(true);
            _manager.RefreshFriends();
        }

        private void OnMesssagesReceived(FriendMessagesReceivedMessage message)
        {
            // Only components of the current page are updated. Other pages get their flag through
            // UpdateFriendSlot when they are shown.
            foreach (var e in _pageContentProvider.GetComponentsForCurrentPage())
            {
                e.HasUnreadMessages = (e.FriendSlot.Friend != null) && _manager.Messages.FriendHasUnreadMessages(e.FriendSlot.Friend);
            }
        }
    }
}
