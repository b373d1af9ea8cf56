/*
 * Bus message carrying the login data used, published by LoginManager when login succeeds.
 */
namespace GalsaNia.Quatatia.User.Messages
{
	using GalsaNia.Core.Messages;
	using GalsaNia.Quatatia.User.DataTransfer;

	public class UserLoggedInMessage : MessageBase
	{
		public UserLoggedInMessage(object sender, LoginData loginData) : base(sender)
		{
			this.LoginData = loginData;
		}

		public LoginData LoginData { get; private set; }
	}
}
