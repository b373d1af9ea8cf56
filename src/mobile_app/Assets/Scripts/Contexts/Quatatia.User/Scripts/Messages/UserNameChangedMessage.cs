/*
 * Bus message wrapping the server response to a user name change, for subscribers to read.
 */
namespace GalsaNia.Quatatia.User.Messages
{
	using GalsaNia.Core.Messages;
	using GalsaNia.Quatatia.User.DataTransfer;

	public class UserNameChangedMessage : MessageBase
	{
		public UserNameChangedMessage(object sender, ChangeUserNameResponse response) : base(sender)
		{
			Response = response;
		}

		public ChangeUserNameResponse Response { get; set; }
	}
}
