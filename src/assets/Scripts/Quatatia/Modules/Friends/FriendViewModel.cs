/*
 * Drives one friend slot in the UI. Assigning FriendSlot passes the slot and its friend into the
 * child state views and toggles the empty view, while HasUnreadMessages shows or hides the news
 * icon. It supplies drag data but reports MayDrag false, and it passes clicks up the hierarchy.
 */
using System;
using GalsaNia.Scripts.UI;
using GalsaNia.Quatatia.Input.DragDrop;
using GalsaNia.Quatatia.Modules.Friends.Scripts;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Friends
{
	public class FriendViewModel : ViewModelBehavior, IDragObjectDataProvider
	{
		public GameObject EmptyState;

		public FriendSlotInviteState InviteState;

		public FriendSlotOccupiedState OccupiedState;

		public FriendSlotLockedState LockedState;

		public FriendSlotDeletedState DeletedState;

		public Image NewsIcon;

		private FriendSlot _friendSlot;

		public IPrice UnlockPrice;

		private bool _hasUnreadMessages;

		public Sprite Sprite => null;

		public object DragSource => this;

		public Transform DragObjectPosition => base.gameObject.transform;

		public DragDropControle DragControle => new DragDropControle(this);

		public DragCursorType DragCursorType => DragCursorType.Default;

		public bool MayDrag => false;

		public FriendSlot FriendSlot
		{
			get
			{
				return _friendSlot;
			}
			set
			{
				_friendSlot = value;
				// Every assignment redraws at once through Refresh, which reads FriendSlot.State.
				Refresh();
			}
		}

		public bool HasUnreadMessages
		{
			get
			{
				return _hasUnreadMessages;
			}
			set
			{
				_hasUnreadMessages = value;
				NewsIcon.gameObject.SetActive(value);
			}
		}

		public void OnClick()
		{
			// Unity's SendMessageUpwards calls OnSlotClicked on this object and on each ancestor
			// that defines it, passing this view model.
			SendMessageUpwards("OnSlotClicked", this);
		}

		public void OnDeletedFriendClicked()
		{
			// Remaining time runs to the friend's deletion date plus 86400 seconds (24 hours). The
			// popup gets an empty button array.
			_bus.Publish<ShowPopupMessage>(new ShowTextMessage(this, Loca.Get("popup_friend_deleted_content", "unlockTime", Helper.DateUtils.timeSpanString(Helper.DateUtils.GetRemainingSeconds(_friendSlot.Friend.Relation.Deleted.DateTime.AddSeconds(86400.0)))), Loca.Get("popup_friend_deleted_title"), "icon_info", new NotificationButton[0]));
		}

		protected virtual void Refresh()
		{
			// Every state view gets the same friend whatever the slot state. Only EmptyState is
			// switched here, and it shows just for Open slots.
			EmptyState.SetActive(FriendSlot.State == FriendSlotState.Open);
			InviteState.Friend = FriendSlot.Friend;
			OccupiedState.Friend = FriendSlot.Friend;
			DeletedState.Friend = FriendSlot.Friend;
			LockedState.FriendSlot = FriendSlot;
			// Reapplies the stored unread flag, so a redraw keeps the icon in step with
			// HasUnreadMessages.
			NewsIcon.gameObject.SetActive(_hasUnreadMessages);
		}
	}
}
