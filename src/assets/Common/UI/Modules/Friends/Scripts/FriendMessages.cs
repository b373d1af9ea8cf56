/*
 * Shows a chat thread with one friend and sends new messages. Setting Friend clears the list,
 * shows a waiting indicator and requests messages; the reply comes back as
 * FriendMessagesReceivedMessage, which refills the list and scrolls to the bottom. Sending a
 * message triggers FriendMessageCreatedMessage, which requests the whole thread again. The list
 * provider calls UpdateMessage row by row, and the shared _lastMessageTime decides which rows
 * start a new day.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Friends.Messages;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
    public class FriendMessages : ViewModelBehavior
    {
        public ListConfig MessagesList;
        
        private ListProvider<IFriendMessage, FriendMessageViewModel> _messagesListProvider;
        
        public GameObject WaitingForServer;
        
        public ScrollRect MessagesContainer;
        
        public InputField Input;
        
        public Text Name;
        
        private IFriend _friend;
        
        private IFriendsManager _friends;
        
        /// <summary>
        /// Created time of the previously bound row; reset to null before each refill so the first
        /// row always counts as a new day.
        /// </summary>
        private EpochTime _lastMessageTime;

        public IFriend Friend
        {
            get
            {
                return this._friend;
            }
            set
            {
                this._friend = value;
                // A null friend is stored but leaves the current list and name on screen.
                if (value != null)
                {
                    if (this._messagesListProvider != null)
                    {
                        // Empties the list at once so the previous friend's messages are not shown
                        // while the new ones load.
                        this._messagesListProvider.UpdateData(new IFriendMessage[0]);
                    }
                    this.RefreshMessages();
                    this.Name.text = value.Name;
                }
            }
        }
		
		protected override void registerServices()
        {
            base.registerServices();
            this._friends = this._serviceLocator.GetService<IFriendsManager>();
        }

        protected override void Init()
        {
            base.Init();
            this.AddSubscribtionForCleanup(this._bus.Subscribe<FriendMessagesReceivedMessage>(new Action<FriendMessagesReceivedMessage>(this.OnMessagesReceived)));
            this.AddSubscribtionForCleanup(this._bus.Subscribe<FriendMessageCreatedMessage>(new Action<FriendMessageCreatedMessage>(this.OnMessageCreated)));
            if (this._messagesListProvider == null)
            {
                this._messagesListProvider = new ListProvider<IFriendMessage, FriendMessageViewModel>(this.MessagesList);
                this._messagesListProvider.UpdateDelegate = new ListProvider<IFriendMessage, FriendMessageViewModel>.UpdateViewModel(this.UpdateMessage);
            }
            // Covers a friend assigned before Init, when the provider did not exist yet.
            if (this.Friend != null)
            {
                this.RefreshMessages();
                this.Name.text = this.Friend.Name;
            }
        }
        
        private void UpdateMessage(FriendMessageViewModel comp, IFriendMessage data)
        {
            comp.FriendMessage = data;
            // True for the first row, or when the day of the year differs from the previous row's.
            // For rows from March 3 at 10:00, March 3 at 12:00 and March 4, the flags are true,
            // false, true. This only works if rows are bound in list order.
            bool use = this._lastMessageTime != null ? (data != null && !(this._lastMessageTime.DateTime.DayOfYear == data.Created.DateTime.DayOfYear)) : true;
           
            // A null row resets the tracker, so the row after it gets the flag again.
            this._lastMessageTime = data == null ? null : data.Created;
            if (data != null)
            { 
                // The first argument is true when the friend, not the user, sent the message.
                comp.Refresh(data.Sender == this.Friend.Id, use);
            }
            else
            {
                comp.Refresh(false, use);
            }
        }
        
        public void SendInput()
        {
            // Empty input is ignored; the field is cleared only after the send request has been
            // made.
            if (this.Input.text != string.Empty)
            {
                this._friends.Messages.SendMessage(this.Friend, this.Input.text);
                this.Input.text = string.Empty;
            }
        }

        private void OnMessageCreated(FriendMessageCreatedMessage obj)
        {
            this.RefreshMessages();
        }

        private void RefreshMessages()
        {
            // Still null before registerServices has run; the request is skipped and Init makes it
            // later.
            if (this._friends == null)
            {
                return;
            }
            this.MessagesList.gameObject.SetActive(false);
            this.WaitingForServer.gameObject.SetActive(true);
            this._friends.Messages.GetMessages(this.Friend);
        }
        
        private void OnMessagesReceived(FriendMessagesReceivedMessage message)
        {
            this._lastMessageTime = null;
            this.MessagesList.gameObject.SetActive(true);
            this.WaitingForServer.gameObject.SetActive(false);
            this._messagesListProvider.UpdateData(message.Messages);
            // Waits until the end of the frame so the list layout includes the new rows; a
            // normalized vertical position of 0 is the bottom of the scroll view.
            StartCoroutine(this.JumpToLastMessage());
        }
        
        private IEnumerator JumpToLastMessage()
        {
            yield return new WaitForEndOfFrame();
            MessagesContainer.verticalNormalizedPosition = 0;
        }
    }
}
