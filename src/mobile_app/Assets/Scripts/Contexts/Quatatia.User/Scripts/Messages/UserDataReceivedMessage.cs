/*
 * Bus message carrying the getUser response, published by UserManager after it stores the user and
 * cleans the name.
 */
namespace GalsaNia.Quatatia.User.Messages
{
	using GalsaNia.Core.Messages;
	using GalsaNia.Quatatia.User.DataTransfer;

	public class UserDataReceivedMessage : MessageBase
	{
		public UserDataReceivedMessage(object sender, GetUserResponse userData) : base(sender)
		{
			UserData = userData;
		}

		public GetUserResponse UserData { get; private set; }
	}
}
