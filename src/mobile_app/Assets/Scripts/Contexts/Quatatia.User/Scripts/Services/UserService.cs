/*
 * Wraps the remote "user" service. Each public field is a typed call bound to one endpoint name,
 * and each method builds a message, fills in that call's arguments and queues it on
 * RemoteServices. Results arrive later through each call's OnComplete and OnError events, which
 * LoginManager and UserManager subscribe to.
 */
namespace GalsaNia.Quatatia.User
{
	using System.Collections.Generic;
    using GalsaNia.Core.WebServices;
	using GalsaNia.Quatatia.WebServices;
	using GalsaNia.Quatatia.User.DataTransfer;

	public class UserService : BaseService
	{
		public UpJsonCall<ValidateLoginResponse> loginAction;
		public UpJsonCall<ValidateLoginResponse> validateLogin;
		public UpJsonCall<bool> validateVersion;
		public UpJsonCall<bool> deleteUser;
		public UpJsonCall<GetUserResponse> getUser;
		public UpJsonCall<List<VOUserData>> getAllUsers;

		/// <summary>
		/// The calls are created here, so handlers can only be attached after construction.
		/// </summary>
		public UserService(IRemoteServices remoting)
			: base(remoting, "user")
		{
			deleteUser = new UpJsonCall<bool>(this, "deleteUser");
			loginAction = new UpJsonCall<ValidateLoginResponse>(this, "loginAction");
			getUser = new UpJsonCall<GetUserResponse>(this, "getUser");
			validateLogin = new UpJsonCall<ValidateLoginResponse>(this, "validateLogin");
			validateVersion = new UpJsonCall<bool>(this, "validateVersion");
			getAllUsers = new UpJsonCall<List<VOUserData>>(this, "getAllUsers");
		}

		/// <summary>
		/// With no argument, the identifier sent is null.
		/// </summary>
		public void DeleteUser(string uniqueIdentifier = null)
		{
			var msg = RemoteServices.CreateMessage();
			deleteUser.PrepareMessage(msg, uniqueIdentifier);
			RemoteServices.QueueMessage(deleteUser, msg);
		}

		public void LoginAction(string uniqueIdentifier, ClientLoginData data)
		{
			var msg = RemoteServices.CreateMessage();
			loginAction.PrepareMessage(msg, uniqueIdentifier, data);
			RemoteServices.QueueMessage(loginAction, msg);
		}

		public void ValidateLogin(string username, string password, ClientLoginData data)
		{
			var msg = RemoteServices.CreateMessage();
			// The username is sent as both the first and the third argument, with the password
			// between them.
			validateLogin.PrepareMessage(msg, username, password, username, data);
			RemoteServices.QueueMessage(validateLogin, msg);
		}

		public void ValidateVersion(string version, string build, string platform)
		{
			var msg = RemoteServices.CreateMessage();
			validateVersion.PrepareMessage(msg, version, build, platform);
			RemoteServices.QueueMessage(validateVersion, msg);
		}

		public void GetUser()
		{
			var msg = RemoteServices.CreateMessage();
			getUser.PrepareMessage(msg);
			RemoteServices.QueueMessage(getUser, msg);
		}

		public void GetAllUsers()
		{
			var msg = RemoteServices.CreateMessage();
			getAllUsers.PrepareMessage(msg);
			RemoteServices.QueueMessage(getAllUsers, msg);
		}
	}
}
