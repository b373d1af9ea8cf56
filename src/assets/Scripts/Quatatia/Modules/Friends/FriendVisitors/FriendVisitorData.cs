/*
 * Visitor data that carries the friend a visitor entity represents.
 */
using GalsaNia.Quatatia.Modules.Visitors;

namespace GalsaNia.Quatatia.Modules.Friends.FriendVisitors
{
	public class FriendVisitorData : VisitorData
	{
		public IFriend Friend
		{
			get;
			set;
		}
	}
}
