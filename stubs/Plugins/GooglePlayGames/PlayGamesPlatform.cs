// Stands in for the Google Play Games plug-in (GooglePlayGames): there is no Play Games service here, so
// the player is never signed in: Activate makes it Unity's Social platform, whose local user never gets
// authenticated; no achievement is known and every report fails.
using System;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private static PlayGamesPlatform _instance;
        private readonly PlayGamesLocalUser _localUser = new PlayGamesLocalUser();

        private PlayGamesPlatform(PlayGamesClientConfiguration configuration)
        {
            Configuration = configuration;
        }

        /// <summary>
        /// Only stored in this stub; in the real plug-in, setting it turns the plug-in's own debug
        /// logging on or off.
        /// </summary>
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
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser
        {
            get { return _localUser; }
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (callback != null)
            {
                callback(false);
            }
        }

        /// <summary>
        /// Does nothing in this stub, where the real platform opens the Play Games achievements
        /// screen.
        /// </summary>
        public void ShowAchievementsUI()
        {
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

        /// <summary>
        /// The gravity is ignored in this stub; the real plug-in uses it to place its pop-ups on
        /// the screen.
        /// </summary>
        public void SetGravityForPopups(Gravity gravity)
        {
        }

        private class PlayGamesLocalUser : ILocalUser
        {
            public string userName
            {
                get { return string.Empty; }
            }

            public string id
            {
                get { return string.Empty; }
            }

            public bool authenticated
            {
                get { return false; }
            }

            public void Authenticate(Action<bool> callback)
            {
                if (callback != null)
                {
                    callback(false);
                }
            }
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
