/*
 * Converts string entries from a ServiceConfig into typed, read-only settings: retry and timeout
 * integers, a remote endpoint with credentials, a CDN base URL and an optional debug block. Every
 * value is read once in the constructor. The nested RemoteData, CdnData and DebugData types only
 * hold what they are passed, and their private setters keep other code from changing them.
 */
using System;

namespace GalsaNia.Quatatia.Games.Zoo2.Config
{
    class ConfigData
    {
        public ConfigData(ServiceConfig config)
        {
            // Int32.Parse throws FormatException for non-numeric text and OverflowException for
            // values outside the int range, so a bad value makes construction fail rather than
            // fall back to a default.
            MaxRetries = Int32.Parse(config.GetValue("maxRetries"));
            Timeout = Int32.Parse(config.GetValue("timeout"));
            MaxTimeout = Int32.Parse(config.GetValue("maxTimeout"));

            Remote = new RemoteData(config.GetValue("remote/endpoint"), config.GetValue("remote/credentials"));
            Cdn = new CdnData(config.GetValue("cdn/baseurl"));

            // Without a "debug" key, Debug stays null and HasDebug is false. With it, each missing
            // sub-key becomes false, or an empty string for the session id. A flag that is present
            // must parse as true or false (bool.Parse ignores case), otherwise it throws
            // FormatException.
            if (config.HasValue("debug")) 
            {
                Debug = new DebugData(
                    config.HasValue("debug/debugsession") && bool.Parse(config.GetValue("debug/debugsession")),
                    config.HasValue("debug/sessionid") ? config.GetValue("debug/sessionid") : string.Empty,
                    config.HasValue("debug/extended") && bool.Parse(config.GetValue("debug/extended")),
                    config.HasValue("debug/showlogin") && bool.Parse(config.GetValue("debug/showlogin")),
                    config.HasValue("debug/getServerLogins") && bool.Parse(config.GetValue("debug/getServerLogins")),
                    config.HasValue("debug/testerversion") && bool.Parse(config.GetValue("debug/testerversion"))
                );
            }
        }

        internal int MaxRetries { get; private set; }
        internal int Timeout { get; private set; }
        internal int MaxTimeout { get; private set; }

        internal RemoteData Remote { get; private set; }
        internal CdnData Cdn { get; private set; }
        internal DebugData Debug { get; private set; }
        public bool HasDebug { get { return Debug != null; } }

        internal class RemoteData 
        {
            internal RemoteData(string endPoint, string credentials)
            {
                EndPoint = endPoint;
                Credentials = credentials;
            }

            internal string EndPoint { get; private set; }
            internal string Credentials { get; private set; }
        }

        internal class CdnData 
        {
            internal CdnData(string baseURL)
            {
                BaseURL = baseURL;
            }

            internal string BaseURL { get; private set; }
        }

        internal class DebugData 
        {
            /// <summary>
            /// The arguments are positional, and ConfigData passes them in this parameter order.
            /// That order differs from the order the properties are declared in, so keep the call
            /// and the parameter list aligned.
            /// </summary>
            internal DebugData(bool sessionEnabled, string sessionId, bool extended, bool showLogin, bool getServerLogins, bool testerVersion)
            {
                SessionEnabled = sessionEnabled;
                SessionId = sessionId;
                Extended = extended;
                ShowLogin = showLogin;
                GetServerLogins = getServerLogins;
                TesterVersion = testerVersion;
            }

            internal bool SessionEnabled { get; private set; }
            internal string SessionId { get; private set; }
            internal bool Extended { get; private set; }
            internal bool GetServerLogins { get; private set; }
            internal bool ShowLogin { get; private set; }
            internal bool TesterVersion { get; private set; }
        }
    }
}
