/*
 * Loads and holds the current user and forwards user-related server calls. Initialization sends
 * getUser, and the reply stores the user with a cleaned name, may reset local preferences,
 * publishes UserDataReceivedMessage and marks the service initialized. Delete and all-users
 * requests go through UserService, and their replies are turned into bus messages.
 */
namespace GalsaNia.Quatatia.User
{
	using GalsaNia.Core.Application;
	using GalsaNia.Core.Messages;
	using GalsaNia.Core.WebServices;
	using GalsaNia.Quatatia.Modules.Settings;
	using GalsaNia.Quatatia.User.DataTransfer;
	using GalsaNia.Quatatia.User.Messages;
	using Newtonsoft.Json;
	using System.Collections.Generic;

	public static class StringExtensions
	{
		/// <summary>
		/// Removes every character outside the 7-bit ASCII range, so "Zoë" becomes "Zo".
		/// </summary>
		public static string GetValidUnicode(this string userName)
		{
			return System.Text.RegularExpressions.Regex.Replace(userName, @"[^\u0000-\u007F]+", string.Empty);
		}
	}

	public class UserManager : InitializableService, IUserManager
	{
		private UserService _userService;
		private IUser _user;
		private ISettingsManager _settingsManager;
		private ILoginManager _loginManager;

		public UserManager(UserService userService, IMessageBus messageBus, ISettingsManager settingsManager, ILoginManager loginManager)
			: base(messageBus)
		{
			_userService       = userService;
			_loginManager	   = loginManager;
			_userService.getUser.OnComplete    += getUser_OnComplete;
			_userService.getUser.OnError	   += onError;
			_userService.deleteUser.OnComplete += deleteUser_OnComplete;
			_userService.deleteUser.OnError    += onError;
			_userService.getAllUsers.OnComplete += getAllUsers_OnComplete;
			_settingsManager					 = settingsManager;
		}

		public override int PriorityNum { get { return 1; } }
		protected override void DeInitializeSelf() { }

		/// <summary>
		/// Initialization finishes only when the getUser reply arrives, not when this method
		/// returns.
		/// </summary>
		protected override void InitializeSelf()
		{
			_userService.GetUser();
		}

		public void DeleteUser()
		{
			// The server is given the login manager's device UUID as the identifier of the user to
			// delete.
			_userService.DeleteUser(_loginManager.DeviceUUID);
		}

		public IUser User { get { return _user; } }

		public void ChangeUserName(string newName)
		{
			var cmd = new GalsaNia.Quatatia.User.Commands.SetLoginPasswordCommand(this, _settingsManager, newName);
			cmd.Execute();
		}

		public void GetAllUsers()
		{
			_userService.GetAllUsers();
		}

		#region Event Handling
	   
		private void getUser_OnComplete(GetUserResponse response)
		{
			_user = response;
			_user.Username = StringExtensions.GetValidUnicode(_user.Username);

			// is the local user still the initial (new) one?
			if (_user.CurrentLevel == 1 && _user.CurrentXp == 0)
			{
				UnityEngine.PlayerPrefs.DeleteAll();
				UnityEngine.PlayerPrefs.SetString(LoginManager.PLAYER_PREFS_PLAYED_BEFORE, bool.TrueString);
				UnityEngine.PlayerPrefs.Save();
			}

			_bus.Publish(new UserDataReceivedMessage(this, response));
			GalsaNia.Quatatia.Payment.Store.MobileAppTrackingManager.Track(response.TutorialFinished);

			// Later getUser replies refresh the user and publish again without changing the
			// initialized flag.
			if (!IsInitialized)
			{
				IsInitializedSelf = true;
			}
		}

		private void onError(WebError error)
		{
			WebLogger.Log(error);
		}

		private void getAllUsers_OnComplete(List<VOUserData> users)
		{
			_bus.Publish(new AllUsersReceivedMessage(this, users));
		}

		private void deleteUser_OnComplete(bool success)
		{
			// The success flag is not read; any completed delete publishes a forced restart.
			var msg = new GalsaNia.Quatatia.Modules.Error.TerminateGameMessage(this, Modules.Error.TerminateError.ForceRestart, true);
			_bus.Publish(msg);
		}

		#endregion
	}
}
