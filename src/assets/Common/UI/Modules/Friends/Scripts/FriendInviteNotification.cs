/*
 * Runs the invite-a-friend popup, where the user either types a name or picks from a swipe list of
 * server suggestions. ProcessData creates the list provider once and sets the title; Init clears
 * the list, shows a waiting text, subscribes to the suggestions reply and then asks the invite
 * manager for suggestions. When the reply arrives the list is filled and the info text is hidden,
 * or changed to a "none found" text if the list is empty. Both invite actions close the popup
 * before asking the manager to create the invite.
 */
using System;
using System.Linq;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Friends.ManagerHelper;
using GalsaNia.Quatatia.Modules.Friends.Messages;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.ValueObjects;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
    public class FriendInviteNotification : AbstractNotification<StandardNotificationData>
    {
        public Text Title;
        
        public InputField InputField;
        
        public Text SuggestionsInfo;
        
        public HintViewModel Hint;
        
        public SwipeListConfig SwipeListConfig;
        
        private SwipeListContentProvider<FriendSuggestionViewModel, VOFriendSuggestion> _suggestionContentProvider;
        
        private IFriendInviteManager _inviteManager;

        protected override void ProcessData(StandardNotificationData data)
        {
            // Built only once, so reusing the popup keeps one provider and its delegates; Init
            // relies on it already existing.
            if (this._suggestionContentProvider == null)
            {
                this._suggestionContentProvider = new SwipeListContentProvider<FriendSuggestionViewModel, VOFriendSuggestion>(this.SwipeListConfig);
                this._suggestionContentProvider.UpdateDelegate = new SwipeListContentProvider<FriendSuggestionViewModel, VOFriendSuggestion>.UpdateViewModel(this.UpdateSuggestion);
                this._suggestionContentProvider.ResetDelegate = new SwipeListContentProvider<FriendSuggestionViewModel, VOFriendSuggestion>.ResetViewModel(this.ResetSuggestion);
            }
            this.Title.text = data.Title;
        }

        protected override void registerServices()
        {
            base.registerServices();
            this._inviteManager = this._serviceLocator.GetService<IFriendsManager>().Invites;
        }
        
        protected override void Init()
        {
            base.Init();
            // Clears any suggestions left from an earlier opening before new ones arrive.
            this._suggestionContentProvider.UpdateData(null);
            this.SwipeListConfig.UpdateDataProvider(this._suggestionContentProvider);
            this.SuggestionsInfo.gameObject.SetActive(true);
            this.SuggestionsInfo.text = Loca.Get("friend_invite_waiting_for_suggestions");
            // Subscribing before the request below means a reply sent right away is not missed;
            // the subscription is registered for cleanup with the popup.
            this.AddSubscribtionForCleanup(this._bus.Subscribe<FriendSuggestionsReceivedMessage>(new Action<FriendSuggestionsReceivedMessage>(this.OnFriendSuggestionsReceived)));
            this._inviteManager.GetFriendSuggestions();
        }

        protected override void LateInit()
        {
            base.LateInit();
            this.Hint.Config = new HintConfig("friend_invite_notification_hint", Loca.Get("friend_invite_notification_hint"));
            this.Hint.Refresh();
        }

        private void OnFriendSuggestionsReceived(FriendSuggestionsReceivedMessage obj)
        {
            // On an empty list the info text stays visible with the "none found" message;
            // otherwise it is hidden to make room for the list.
            if (obj.Suggestions.Count() == 0)
            {
                this.SuggestionsInfo.text = Loca.Get("popup_no_friend_suggestions_found_content");
            }
            else
            {
                this.SuggestionsInfo.gameObject.SetActive(false);
            }
            this._suggestionContentProvider.UpdateData(obj.Suggestions);
            this.SwipeListConfig.UpdateDataProvider(this._suggestionContentProvider);
        }
        
        public void InviteUserFriend()
        {
            // Null or empty input does nothing and leaves the popup open.
            if (!string.IsNullOrEmpty(this.InputField.text))
            {
                base.Close();
                this._inviteManager.CreateInvite(this.InputField.text);
            }
        }
        
        public void InviteFriend(FriendSuggestionViewModel friend)
        {
            base.Close();
            this._inviteManager.CreateInviteById(friend.FriendSuggestion.Id);
        }
        
        /// <summary>
        /// Called by the provider to bind one suggestion to a recycled row view.
        /// </summary>
        private void UpdateSuggestion(FriendSuggestionViewModel vm, VOFriendSuggestion data, int index)
        {
            vm.FriendSuggestion = data;
        }
        
        private void ResetSuggestion(FriendSuggestionViewModel vm, int index)
        {
            // Clears the row's suggestion so a recycled row does not keep the previous entry.
            vm.FriendSuggestion = null;
        }
    }
}
