/*
 * Plain settings object serialized with Json.NET. Each property maps to the snake_case key in its
 * JsonProperty attribute. Renaming a C# property leaves the JSON unchanged, but editing a key
 * string changes the JSON the settings are written and read as.
 */
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Settings
{
    public class Settings : ISettings
    {
        public Settings ()
        {
        }

        [JsonProperty("avatar_id")]
        public string AvatarId
        {
            get;
            set;
        }

        [JsonProperty("sound_enabled")]
        public bool SoundEnabled
        {
            get;
            set;
        }

        [JsonProperty("music_enabled")]
        public bool MusicEnabled
        {
            get;
            set;
        }

        [JsonProperty("sound_volume")]
        public float SoundVolume
        {
            get;
            set;
        }

        [JsonProperty("music_volume")]
        public float MusicVolume
        {
            get;
            set;
        }

        /// <summary>
        /// True means animations are off; the game settings popup shows the inverse.
        /// </summary>
        [JsonProperty("graphic_settings_animations_off")]
        public bool AnimationsDisabled
        {
            get;
            set;
        }

        [JsonProperty("invite_enabled")]
        public bool AllowFriendRequests
        {
            get;
            set;
        }

        /// <summary>
        /// Used as bit flags: NotificationFilterToggle tests single bits, while the settings
        /// windows store only None or NewVisitor.
        /// </summary>
        [JsonProperty ("popup_notification_filter")]
        public NotificationFilter PopupNotificationFilterLevel
        {
            get;
            set;
        }

        [JsonProperty ("username_validated")]
        public bool UsernameValidated
        {
            get;
            set;
        }

        [JsonProperty("notification_building_finished_enabled")]
        public bool NotificationBuildingFinishedEnabled
        {
            get;
            set;
        }

        [JsonProperty("notification_breeding_complete_enabled")]
        public bool NotificationBreedingCompleteEnabled
        {
            get;
            set;
        }

        [JsonProperty("notification_task_expired_enabled")]
        public bool NotificationTaskExpiredEnabled
        {
            get;
            set;
        }

        [JsonProperty("notification_upgrade_finished_enabled")]
        public bool NotificationUpgradeFinishedEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// Also mirrored to PlayerPrefs under the same key by SettingsManager and
        /// SaveSettingsCommand.
        /// </summary>
        [JsonProperty("low_memory_active")]
        public bool LowMemoryActive
        {
            get;
            set;
        }

        /// <summary>
        /// Its integer value is the zoom slider position in SettingsWindow.
        /// </summary>
        [JsonProperty("placement_zoom_strength")]
        public AutoZoomStrength PlacementZoomStrength
        {
            get;
            set;
        }
    }
}
