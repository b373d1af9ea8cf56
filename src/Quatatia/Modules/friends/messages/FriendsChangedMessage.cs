/*
 * Bus message carrying a friends sequence, a total and HandleAllFriendsCount. All three are set
 * only in the constructor and exposed read-only. The sequence is stored as given, so Total is a
 * separate value rather than a count of Friends.
 */
using System.Collections.Generic;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Friends.Messages
{
	public class FriendsChangedMessage : MessageBase
	{
		public FriendsChangedMessage(object sender, IEnumerable<IFriend> friends, int total, int handleAllFriendsCount) : base(sender)
		{
			Friends = friends;
			Total = total;
		    HandleAllFriendsCount = handleAllFriendsCount;
		}

		public IEnumerable<IFriend> Friends
		{
			get;
			private set;
		}

		public int Total { get; private set; }

	    public int HandleAllFriendsCount { get; private set; }
	}
}
