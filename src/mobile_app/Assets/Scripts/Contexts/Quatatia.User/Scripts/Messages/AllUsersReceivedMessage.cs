/*
 * Bus message carrying the user list returned by the getAllUsers call, published by UserManager.
 */
namespace GalsaNia.Quatatia.User.Messages
{
	using System.Collections.Generic;
	using GalsaNia.Core.Messages;

	internal class AllUsersReceivedMessage : MessageBase
	{
		public AllUsersReceivedMessage(object sender, List<VOUserData> users) : base(sender)
		{
			Users = users;
		}

		public List<VOUserData> Users { get; private set; }
	}
}
