// Part of the Unity engine stand-in: Application (platform, paths, version, log event, Quit).
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public delegate void LowMemoryCallback();

        private static string _persistentDataPath;

        public static event LogCallback logMessageReceived;

        public static event LogCallback logMessageReceivedThreaded;

        public static event LowMemoryCallback lowMemory;

        public static event Action quitting;

        /// <summary>The bundle version (settable by the host; default 1.0).</summary>
        public static string version { get; set; } = "1.0";

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

        public static SystemLanguage systemLanguage { get; set; } = LanguageOf(CultureInfo.CurrentUICulture);

        public static bool isEditor
        {
            // Always false in this stub, even in cases where Unity would report running inside the
            // editor.
            get { return false; }
        }

        public static bool isPlaying
        {
            // Fixed at true in this stub; in Unity it is false in the editor outside play mode.
            get { return true; }
        }

        public static bool isMobilePlatform
        {
            get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; }
        }

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// Settable here with fixed defaults, whereas Unity's value is read-only and comes from the
        /// project's player settings.
        /// </summary>
        public static string companyName { get; set; } = "GalsaNia";

        public static string productName { get; set; } = "Quatatia";

        /// <summary>Where PlayerPrefs and the game's caches are written (settable by the host).</summary>
        public static string persistentDataPath
        {
            get
            {
                // Unlike Unity, whose value is read-only, the path can be replaced by the host and
                // defaults under the local application data folder. Each read also creates the
                // directory, so a host-set path exists before it is returned.
                if (_persistentDataPath == null)
                {
                    string home = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    _persistentDataPath = Path.Combine(string.IsNullOrEmpty(home) ? Path.GetTempPath() : home, "unity3d", companyName, productName);
                }
                Directory.CreateDirectory(_persistentDataPath);
                return _persistentDataPath;
            }
            set { _persistentDataPath = value; }
        }

        public static string dataPath
        {
            get { return AppContext.BaseDirectory; }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
        }

        public static string temporaryCachePath
        {
            get { return Path.GetTempPath(); }
        }

        public static void Quit()
        {
            PlayerLoop.QuitRequested = true;
        }

        /// <summary>Opening a browser is not done here: the address is logged.</summary>
        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
        }

        /// <summary>logMessageReceivedThreaded is raised at once, on any thread; logMessageReceived too, but a
        /// message logged on another thread while a frame runs reaches it on the loop's thread in the next frame.</summary>
        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
            if (!PlayerLoop.OnLoopThread)
            {
                PlayerLoop.Post(() => RaiseOnLoopThread(condition, stackTrace, type));
                return;
            }
            RaiseOnLoopThread(condition, stackTrace, type);
        }

        private static void RaiseOnLoopThread(string condition, string stackTrace, LogType type)
        {
            LogCallback handlers = logMessageReceived;
            if (handlers == null)
            {
                return;
            }
            foreach (LogCallback handler in handlers.GetInvocationList())
            {
                try
                {
                    handler(condition, stackTrace, type);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Exception in logMessageReceived: " + e);
                }
            }
        }

        /// <summary>Drops the handlers the last run's scripts added, as a new player process starts with none.</summary>
        internal static void ResetHandlers()
        {
            logMessageReceived = null;
            logMessageReceivedThreaded = null;
            quitting = null;
        }

        internal static void RaiseQuitting()
        {
            quitting?.Invoke();
        }

        private static SystemLanguage LanguageOf(CultureInfo culture)
        {
            while (culture != null && !culture.Equals(CultureInfo.InvariantCulture))
            {
                string english = culture.EnglishName.Split(' ')[0];
                if (Enum.TryParse(english, out SystemLanguage language))
                {
                    return language;
                }
                culture = culture.Parent;
            }
            return SystemLanguage.English;
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        XBOX360 = 10,
        PS3 = 9,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17,
        WSAPlayerX86 = 18,
        WSAPlayerX64 = 19,
        WSAPlayerARM = 20,
        PS4 = 25,
        XboxOne = 27,
        tvOS = 31,
        Switch = 32
    }

    public enum SystemLanguage
    {
        Afrikaans,
        Arabic,
        Basque,
        Belarusian,
        Bulgarian,
        Catalan,
        Chinese,
        Czech,
        Danish,
        Dutch,
        English,
        Estonian,
        Faroese,
        Finnish,
        French,
        German,
        Greek,
        Hebrew,
        Hugarian,
        Icelandic,
        Indonesian,
        Italian,
        Japanese,
        Korean,
        Latvian,
        Lithuanian,
        Norwegian,
        Polish,
        Portuguese,
        Romanian,
        Russian,
        SerboCroatian,
        Slovak,
        Slovenian,
        Spanish,
        Swedish,
        Thai,
        Turkish,
        Ukrainian,
        Vietnamese,
        ChineseSimplified,
        ChineseTraditional,
        Unknown,
        Hungarian = 18
    }
}
