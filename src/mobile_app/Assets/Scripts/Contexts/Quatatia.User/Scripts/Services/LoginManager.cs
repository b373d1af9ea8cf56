/*
 * Drives login against the user web service and turns its replies into bus messages and popups.
 * The constructor hooks the results of the login and version calls to handlers and builds the
 * client data sent with every login. Login then chooses between a device login and a name/password
 * login, based on the stored LoginData. Both login replies reach one handler, which syncs the
 * server clock, keeps the pre-login texts and branches on a status code: success, a choice offered
 * to an existing user, or an error popup.
 */
namespace GalsaNia.Quatatia.User
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using GalsaNia.Core.Messages;
	using GalsaNia.Core.WebServices;
	using GalsaNia.Quatatia.Helper;
	using GalsaNia.Quatatia.Modules.Notifications;
	using GalsaNia.Quatatia.Modules.Notifications.Messages;
	using GalsaNia.Quatatia.User.DataTransfer;
	using GalsaNia.Quatatia.User.Messages;
	using GalsaNia.Quatatia.Services;

	public class LoginManager : ILoginManager
	{
		/// <summary>
		/// PlayerPrefs key that SetLoginData reads to choose the fresh-install login type; it is
		/// written as "True" after each successful login.
		/// </summary>
		public const string PLAYER_PREFS_PLAYED_BEFORE = "playedBefore";

		public const string GAME_VERSION_SALT = "YOUR_GAME_VERSION_SALT";

		private string _deviceUUID = EncodingUtils.GetUniqueDeviceIdentifier();

		private IMessageBus _bus;
		private UserService _userService;

		private LoginData _loginData;
		private ClientLoginData _clientLoginData;

		private Dictionary<string, string> PreloadedLoca = null;

		public LoginManager(IMessageBus messageBus, UserService userService)
		{
			_bus = messageBus;
			_userService = userService;

			_userService.loginAction.OnComplete     += validateLogin_OnComplete;
			_userService.loginAction.OnError        += onError;
			_userService.validateVersion.OnComplete += validateVersion_OnComplete;
			_userService.validateVersion.OnError    += onError;
			_userService.validateLogin.OnComplete   += validateLogin_OnComplete;
			_userService.validateLogin.OnError      += onError;

			_clientLoginData = new ClientLoginData()
			{
				ClientVersion = Bootstrap.GameVersion,
				Language      = Alvario.Languages.LanguageHelper.GetSystemLanguageCode(),
				Platform      = UnityEngine.Application.platform.ToString(),
				Hardware      = SystemInfo.deviceModel,
				ClientOs      = SystemInfo.operatingSystem
			};
		}

		public string DeviceUUID 
		{ 
			get { return _deviceUUID; } 
		}

		/// <summary>
		/// Returns null both before any login reply arrives and for a key the reply did not
		/// contain.
		/// </summary>
		public string GetPreloadedLoca(string key)
		{
			if (PreloadedLoca == null)
				return null;

			return PreloadedLoca.ContainsKey(key) ? PreloadedLoca[key] : null;
		}

		public void ValidateVersion(string gameVersion)
		{
			// The server receives an MD5 of version, platform and salt joined in that order, an
			// empty build string and the plain platform; the answer comes back through
			// validateVersion_OnComplete.
			_userService.ValidateVersion(EncodingUtils.GetMd5Sum(gameVersion + _clientLoginData.Platform + GAME_VERSION_SALT), string.Empty, _clientLoginData.Platform);
		}

		public void Login(LoginData login = null)
		{
			SetLoginData(login);
			// A vendor login sends the stored identifier, or the device UUID when that identifier
			// is null; any other login has its name and password validated.
			if (_loginData.IsVendorLogin)
				_userService.LoginAction(_loginData.Identifier ?? DeviceUUID, _clientLoginData);
			else
				_userService.ValidateLogin(_loginData.Name, _loginData.Password, _clientLoginData);
		}

		private void SetLoginData(LoginData login = null)
		{
			// bad request could corrupt the loginData so only set if nothing is currently set
			if (_loginData == null)
			{
				// in editor we always have to pass the target user on login otherwise we will always have the same login from the device
				if (UnityEngine.Application.isEditor || login != null)
				{
					// In the editor, a null login falls back to the default login and the login
					// type is left unchanged.
					if (login == null)
					{
						_loginData = LoginData.DEFAULT_LOGIN;
					}
					else
					{
						_loginData = login;
					}
				}
				else
				{
					// On a device with no login passed, the default login is used. The login type
					// depends on whether the played-before flag holds "True"; bool.Parse throws if
					// that flag holds anything other than a boolean.
					_loginData = LoginData.DEFAULT_LOGIN;

					bool playedBefore = PlayerPrefs.HasKey(PLAYER_PREFS_PLAYED_BEFORE) && bool.Parse(PlayerPrefs.GetString(PLAYER_PREFS_PLAYED_BEFORE));
					if (!playedBefore)
					{
						_clientLoginData.Logintype = ClientLoginData.LoginType.freshinstall;
					}
					else
					{
						_clientLoginData.Logintype = ClientLoginData.LoginType.standard;
					}
				}
			}
		}

		public void ReLogin()
		{
			if (_loginData != null)
			{
				Login(_loginData);
			}
		}

		private void validateVersion_OnComplete(bool response)
		{
			_bus.Publish(new GameVersionValidatedMessage(this, response));
		}

		private void validateLogin_OnComplete(ValidateLoginResponse response)
		{
			// A default server time means no offset is computed and the stored one is kept.
			// Otherwise the offset is client UTC minus server time, so a client clock 5 seconds
			// ahead gives +5 seconds.
			if (DateTime.MinValue != response.ServerTime)
				DateUtils.ClientServerTimeDiff = DateTime.UtcNow.Subtract(response.ServerTime);
			
			// Auth holds a numeric status, optionally followed by a slash and a reason. For
			// example, "-3/insult" gives status -3 and reason "insult". int.Parse throws if the
			// first part is not a number.
			string[] parts = response.Auth.Split('/');
			int? playerStatus = int.Parse(parts[0]);
			PreloadedLoca = response.PreLoginLoca;

			if (playerStatus == 1)
			{
				OnLoginSucceeded();
			}
			else if (playerStatus == 66)
			{
				// Status 66 asks the player to choose: continue completes the login, and start new
				// logs in again with the forcenew type. The login is not confirmed until a button
				// is pressed.
				var options = new NotificationButton[]
				{ 
					new NotificationButton(response.PreLoginLoca["btn_continue_game"], (notification) => { OnLoginSucceeded(); }),
					new NotificationButton(response.PreLoginLoca["btn_start_new_game"], (notification) => { ResetGame(); }),
				};

				var data = new StandardNotificationData()
				{
					Title = response.PreLoginLoca["popup_user_found_on_login_title"],
					Content = response.PreLoginLoca["popup_user_found_on_login_content"],
					Icon = "icon_attention"
				};
				data.AdditionalFlags = PopupFlag.LoadingScreen;
				var config = new NotificationConfig(typeof(StandardNotification), options, data);
				_bus.Publish(new ShowPopupMessage(this, config));
			}
			else
			{
				// Any other status shows an error popup with no buttons; this branch does not
				// complete the login.
				string c = null;
				if (parts.Length == 2)
				{
					c = parts[1];
				}

				var data = new StandardNotificationData()
				{
					Title = response.PreLoginLoca["general_error"],
					Content = getLoginMessage(response.PreLoginLoca, playerStatus, c),
					Icon = "icon_attention"
				};
				data.AdditionalFlags = PopupFlag.LoadingScreen;
				var config = new NotificationConfig(typeof(StandardNotification), new NotificationButton[0], data);
				_bus.Publish(new ShowPopupMessage(this, config));
			}
		}

		/// <summary>
		/// Resets the login type to standard, so later logins, ReLogin included, are not reported
		/// as fresh installs or forced new games.
		/// </summary>
		private void OnLoginSucceeded()
		{
			_clientLoginData.Logintype = ClientLoginData.LoginType.standard;

			// used for the loadingscreen: we want to know if the player played the game before even if he deleted the app because on ios we can't reset local data. 
			PlayerPrefs.SetString(PLAYER_PREFS_PLAYED_BEFORE, bool.TrueString);
			PlayerPrefs.Save();

			_bus.Publish(new UserLoggedInMessage(this, _loginData));
		}

		/// <summary>
		/// Calling Login() with no argument reuses the stored login data, because SetLoginData
		/// keeps data that is already set; only the login type changes, to forcenew.
		/// </summary>
		private void ResetGame()
		{
			_clientLoginData.Logintype = ClientLoginData.LoginType.forcenew;
			Login();
		}

		/// <summary>
		/// Joins two pre-login texts. The first is chosen by status: 0, -1, -2, -3, or no playable
		/// role for anything else. The second is chosen by reason, and only "insult" has its own
		/// key. For example, status -3 with reason insult joins the invalid-credential and insult
		/// texts.
		/// </summary>
		private string getLoginMessage(Dictionary<string, string> PreLoginLoca, int? response, string reason = null)
		{
			string message;

			switch (response)
			{
				case 0:
					message = "login_result_failure";
					break;
				case -1:
					message = "login_result_failure_identity_not_found";
					break;
				case -2:
				    message = "login_result_failure_identity_ambigious";
					break;
				case -3:
					message = "login_result_failure_credential_invalid";
					break;
				default:
					message = "login_result_no_playable_role";
					break;
			}

			string reasonMessage = string.Empty;
			if (reason != null)
			{
				switch (reason)
				{
				  case "insult":
					 reasonMessage = "login_failed_reason_insult";
					 break;
				}
			}

			string fullMessage = PreLoginLoca[message] + PreLoginLoca[reasonMessage];

			return fullMessage;
		}

		private void onError(WebError error)
		{
			WebLogger.Log(error);
		}
	}
}
