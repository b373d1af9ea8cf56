/*
 * Two bus messages for switching parks. One carries the target user id and a callback; the other
 * carries a callback and an optional delay for the friends window, which defaults to 0.
 */
using GalsaNia.Core.Messages;
using System;

namespace GalsaNia.Quatatia.Services
{
	public class SwitchToFriendParkMessage : IMessage
	{
		readonly private object _sender;
		readonly private string _userId;
		readonly private Action _callback;

		public SwitchToFriendParkMessage(object sender, string userId, Action callback)
		{
			_sender = sender;
			_userId = userId;
			_callback = callback;
		}

		public object Sender { get{ return _sender; } }

		public string UserId {get {return _userId;}}

		public Action Callback { get { return _callback; } }
	}

	public class SwitchToOwnParkMessage : IMessage
	{
		readonly private object _sender;

		private Action _callback;

		/// <summary>
		/// Like the other fields, set only in the constructor; no member changes it afterwards.
		/// </summary>
		private float _friendsWindowDelay;
		
		public SwitchToOwnParkMessage(object sender, Action callback, float friendsWindowDelay = 0f)
		{
			_sender = sender;
			_callback = callback;
			_friendsWindowDelay = friendsWindowDelay;
		}
			
		public float FriendsWindowDelay
		{
			get { return _friendsWindowDelay; }
		}

		public object Sender
		{
			get { return _sender; }
		}

		public Action Callback
		{
			get { return _callback; }
		}
	}
}
