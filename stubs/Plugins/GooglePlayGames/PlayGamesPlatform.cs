// Stands in for the Google Play Games plug-in (GooglePlayGames): there is no Play Games service here, so
// the player is never signed in: no achievement is known and every report fails.
using System;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        private static PlayGamesPlatform _instance;

        private PlayGamesPlatform(PlayGamesClientConfiguration configuration)
        {
            Configuration = configuration;
        }

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PlayGamesPlatform(PlayGamesClientConfiguration.DefaultConfiguration);
                }

                return _instance;
            }
        }

        internal PlayGamesClientConfiguration Configuration { get; private set; }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            _instance = new PlayGamesPlatform(configuration);
        }

        public static PlayGamesPlatform Activate()
        {
            return Instance;
        }

        /// <summary>The achievement as the signed-in player has it; null, as nobody is signed in.</summary>
        public Achievement GetAchievement(string achievementId)
        {
            return null;
        }

        public void IncrementAchievement(string achievementId, int steps, Action<bool> callback)
        {
            if (callback != null)
            {
                callback(false);
            }
        }

        public void SetGravityForPopups(Gravity gravity)
        {
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum Gravity
    {
        TOP
    }

    public class PlayGamesClientConfiguration
    {
        public static readonly PlayGamesClientConfiguration DefaultConfiguration = new Builder().Build();

        private PlayGamesClientConfiguration()
        {
        }

        public class Builder
        {
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }

    public class Achievement
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public bool IsIncremental { get; set; }
        public bool IsUnlocked { get; set; }
        public int CurrentSteps { get; set; }
        public int TotalSteps { get; set; }
    }
}
