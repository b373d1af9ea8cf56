/*
 * Support and legal info window. On init it fills localized lines with the user's support id,
 * username and game version. Its buttons open the terms, privacy and imprint pages for the device
 * language, or a support page. The support link is built from fixed query parameters plus an MD5
 * hash over a salted concatenation of some of them. Init relies on the user manager fetched in
 * registerServices.
 */
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using System.Collections.Generic;
using System.Linq;
using Alvario;
using Alvario.Crypto;
using Alvario.Languages;

namespace GalsaNia.Quatatia.Modules.Settings.Scripts
{
    public class InfoWindow : BaseWindow
    {
        public Text UserId;
        public Text Login;
        public Text GameVersion;

        private ILocalization _loca;
        private IUserManager _userManager;
        private IUser _user;

        public string TermsUrl
        {
            get
            {
                // The lower-cased language code of the system language forms the subdomain; the
                // privacy and imprint pages are built the same way.
                return string.Format("https://{0}.gameportal.example/terms", LanguageHelper.GetLanguageCode(Application.systemLanguage).ToLower());
            }
        }

        public string DataPrivacyUrl
        {
            get
            {
                return string.Format("https://{0}.gameportal.example/mprivacy", LanguageHelper.GetLanguageCode(Application.systemLanguage).ToLower());
            }
        }

        public string ImprintUrl
        {
            get
            {
                return string.Format("https://{0}.gameportal.example/imprint", LanguageHelper.GetLanguageCode(Application.systemLanguage).ToLower());
            }
        }

        protected override void registerServices()
        {
            base.registerServices();
            _userManager = _serviceLocator.GetService<IUserManager>();
            _loca = _serviceLocator.GetService<ILocalization>();
        }

        protected override void Init()
        {
            base.Init();

            _user = _userManager.User;

            if (UserId != null)
            {
                // The array pairs the placeholder name with the value that replaces it.
                UserId.text = _loca.GetString("window_settings_support_id", new[] { "supportId", _user.SupportId } );
            }

            if (Login != null)
            {
                Login.text = _loca.GetString("window_settings_support_name", new[] { "username", _user.Username });
            }

            if (GameVersion != null)
            {
                GameVersion.text = _loca.GetString("window_settings_support_version", new[] { "version", Bootstrap.GameVersion.ToString() });
            }
        }

        public void OnAGBClicked()
        {
            Application.OpenURL(TermsUrl);
        }

        public void OnDataProtectionClicked()
        {
            Application.OpenURL(DataPrivacyUrl);
        }

        public void OnImprintClicked()
        {
            Application.OpenURL(ImprintUrl);
        }

        public void OnSupportClicked()
        {
            IUser user = _serviceLocator.GetService<IUserManager>().User;

            Dictionary<string, string> parameters = new Dictionary<string, string>()
            {
                { "lang", string.Empty },
                { "user", user.SupportId },
                { "game", 129.ToString() },
                { "server", string.Empty },
                { "userlevel", user.CurrentLevel.ToString() }
            };

            // Only lang, user, game and server go into the hash; userlevel is sent in the query
            // but not hashed.
            string hash = CryptoHelper.CreateMD5(string.Format("SUPPORT_HASH_SALT{0}{1}{2}{3}", parameters["lang"], parameters["user"], parameters["game"], parameters["server"]));
            string query = string.Empty;

            // Joins the pairs as key=value with "&" between them; LastOrDefault finds the final
            // pair in enumeration order, so no "&" trails it, giving for example
            // lang=&user=<id>&game=129&server=&userlevel=<level>.
            foreach(KeyValuePair<string, string> pair in parameters)
            {
                query += pair.Key + "=" + pair.Value;
                if (!parameters.LastOrDefault().Equals(pair))
                {
                    query += "&";
                }
            }

            // The hash and the app flag are added after the joined query.
            Application.OpenURL("https://support.gameportal.example/index.php?" + query + "&hash=" + hash + "&isApp=1");
        }
    }
}
