/*
 * Draws a debug login screen with Unity's immediate-mode GUI, showing one button per login entry
 * and logging in with the entry that is clicked. Init resolves the services and then either uses
 * the built-in login list or subscribes to the all-users message and requests the user list. In
 * the second case, OnAllUsersReceived fills the list. OnGUI draws only when no user is logged in,
 * a list exists, the DB cache is enabled with a non-zero version key and resource preload is done.
 * A text field above the buttons filters the entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Games.Zoo2.Config;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.Messages;
using UnityEngine;

namespace GalsaNia.Scripts.Debug.Login {
    /// <summary>
    /// Test script allow user to switch between predefined user/password combinations.
    /// As long as we need to read IOS device UUID via Unity methods, we can not build logic without views.
    /// </summary>
    public class LoginView : MonoBehaviour {

        /// <summary>
        /// Identifiers longer than this are cut to this many characters, followed by three dots, in
        /// the button caption.
        /// </summary>
        private const int MAX_IDENTIFIER_LENGTH = 50;
        private const int MIN_BUTTON_HEIGHT_SMALL = 26;
        /// <summary>
        /// Buttons whose caption has a second line, with name/id and then the identifier, use this
        /// larger minimum height.
        /// </summary>
        private const int MIN_BUTTON_HEIGHT_BIG = 36;

        /// <summary>
        /// These are the area margins in pixels; for example, a 1024x768 screen leaves a 924x758
        /// content area.
        /// </summary>
        private static Margin CONTENT_BORDERS = new Margin {
            Top = 5,
            Bottom = 5,
            Left = 50,
            Right = 50
        };

        /// <summary>
        /// These entries are shown as buttons; the field stays null until a list is set, and OnGUI
        /// draws nothing while it is null.
        /// </summary>
        private LoginData[] _logins;

        private IServiceLocator _serviceLocator;
        private IUserManager _userManager;
        private ILoginManager _loginManager;

		// data storage that are gathered before gui is inited!
		private int _contentHeight;
		private int _contentWidth;

        private Vector2 _scrollViewPosition;
        private IResourceManager _resourceManager;

        /// <summary>
        /// These entries are used directly when server logins are off. Otherwise they are looked up
        /// by name to supply the name and password for a server user whose UUid matches. The
        /// default login is the last entry.
        /// </summary>
        private LoginData[] _dummyLogins = new LoginData[] {
            new LoginData("TestUserA" , "password_placeholder" , false, null, null),
            new LoginData("TestUserB" , "password_placeholder" , false, null, null),
            new LoginData("TestUserC" , "password_placeholder"   , false, null, null),
            new LoginData("TestUserD", "password_placeholder"  , false, null, null),
            new LoginData("TestUserE" , "password_placeholder"   , false, null, null),
            new LoginData("TestUserF" , "password_placeholder"   , false, null, null),
            new LoginData("TestUserG" , "password_placeholder"   , false, null, null),
            new LoginData("TestUserH"  , "password_placeholder"  , false, null, null),
            new LoginData("TestUserI", "password_placeholder", false, null, null),
            new LoginData("Tester1", "password_placeholder", false, null, null),
            new LoginData("Tester2", "password_placeholder", false, null, null),

            new LoginData("TestUserJ", "password_placeholder", false, null, null),
            new LoginData("TestUserK_LOW", "password_placeholder", false, null, null),
            new LoginData("TestUserK_HIGH", "password_placeholder", false, null, null),
            new LoginData("5925_Blumen", "password_placeholder", false, null, null),
            new LoginData("126_Gehege", "password_placeholder", false, null, null),

            LoginData.DEFAULT_LOGIN,
        };

        private string _loginFilter = string.Empty;

        internal void Init(ConfigData config) {
            _serviceLocator = ServiceLocator.Instance;
            _userManager = _serviceLocator.GetService<IUserManager>();
            _loginManager = _serviceLocator.GetService<ILoginManager>();
            _resourceManager = _serviceLocator.GetService<IResourceManager>();
            // With server logins on, _logins stays null until OnAllUsersReceived runs, so the
            // screen stays empty until then.
            if (!config.Debug.GetServerLogins) {
                _logins = _dummyLogins;
            } else {
                _serviceLocator.GetService<IMessageBus>().Subscribe<AllUsersReceivedMessage>(OnAllUsersReceived);
                _userManager.GetAllUsers();
            }

            // The content size is taken once here from the screen size at that moment. OnGUI reads
            // these sizes and the services resolved above, so Init must run before it draws.
            _contentWidth = Screen.width - (CONTENT_BORDERS.Left + CONTENT_BORDERS.Right);
            _contentHeight = Screen.height - (CONTENT_BORDERS.Top + CONTENT_BORDERS.Bottom);
        }

        private void OnGUI() {
            if (_userManager.User == null && _logins != null && DBCache.Instance.CacheEnabled && DBCache.Instance.CacheHandler.CacheVersionKey != 0 && _resourceManager.IsPreloadDone) {
                // The height is split over the entries plus one row, because the filter field uses
                // the same height. For example, 758 px for 17 entries gives 758/18 - 4 = 38, while
                // 40 entries give 14 and fall back to the 26 px minimum.
                var baseHeight = _contentHeight / (_logins.Count() + 1) - 4;
                var buttonHeight = Math.Max(baseHeight, MIN_BUTTON_HEIGHT_SMALL);

                GUILayout.BeginArea(new Rect(CONTENT_BORDERS.Left, CONTENT_BORDERS.Top, _contentWidth, _contentHeight));
                _scrollViewPosition = GUILayout.BeginScrollView(_scrollViewPosition);
                GUILayout.BeginVertical();

                _loginFilter = GUILayout.TextField(_loginFilter, GUILayout.Height(buttonHeight));
                
                foreach (LoginData data in _logins) {
                    // The height is reset for each entry because a previous entry may have raised
                    // it to the larger minimum.
                    buttonHeight = Math.Max(baseHeight, MIN_BUTTON_HEIGHT_SMALL);
                    string caption = data.Name;
                    // Entries with no name, or with an identifier or an id, get a two-line
                    // caption: "Name/Id" and then the identifier. For example, a 60-character
                    // identifier shows its first 50 characters followed by "...".
                    if (string.IsNullOrEmpty(caption)
                        || !string.IsNullOrEmpty(data.Identifier)
                        || !string.IsNullOrEmpty(data.Id)
                        ) {
                        buttonHeight = Math.Max(baseHeight, MIN_BUTTON_HEIGHT_BIG);
                        var identifier = (!string.IsNullOrEmpty(data.Identifier)) ? (data.Identifier.Length <= MAX_IDENTIFIER_LENGTH ? data.Identifier : string.Format("{0}...", data.Identifier.Substring(0,MAX_IDENTIFIER_LENGTH))) : string.Empty;
                        caption = string.Format("{0}/{1}\n{2}", data.Name, data.Id, identifier);
                    }
                    // An empty filter shows every entry. Otherwise an entry is shown when its
                    // caption contains the filter, ignoring case, or when its full identifier
                    // equals the filter exactly.
                    if (string.IsNullOrEmpty(_loginFilter)
                        || caption.ToLower().Contains(_loginFilter.ToLower())
                        || (!string.IsNullOrEmpty(data.Identifier) && data.Identifier.Equals(_loginFilter))) {
                        if (GUILayout.Button(caption, GUILayout.Height(buttonHeight))) {
                            // The clicked entry's data is passed unchanged to the login manager.
                            _loginManager.Login(data);
                        }
                    }
                }

                GUILayout.EndVertical();
                GUILayout.EndScrollView();
                GUILayout.EndArea();
            }
        }

        private void OnAllUsersReceived(AllUsersReceivedMessage msg) {
            List<LoginData> logins = new List<LoginData>();
            foreach(var data in msg.Users) {
                var login = _dummyLogins.FirstOrDefault(dl => dl.Name == data.UUid);
                // A server user that matches a built-in entry by UUid gets that entry's name and
                // password, and any other user gets its username and an empty password. The third
                // argument is true when the UUid has the same length as the device UUID, since
                // only the lengths are compared.
                logins.Add(new LoginData((login == null ? data.Username : login.Name), (login == null ? string.Empty : login.Password), data.UUid.Length == _loginManager.DeviceUUID.Length, data.UserId, data.UUid));
            }
            // The default login is appended after the server users, and the resulting array
            // replaces _logins, which lets OnGUI draw.
            logins.Add(LoginData.DEFAULT_LOGIN);
            _logins = logins.ToArray();
        }
    }
}
