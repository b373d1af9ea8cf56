namespace GalsaNia.Quatatia.Modules.Settings
{
    /// <summary>
    /// Values to be stored for a user
    /// </summary>
    public interface ISettings
    {
        /// <summary>
        /// Name of the avatar
        /// </summary>
        string AvatarId { get; set; }

        /// <summary>
        /// Indicates if sound should be played while in game
        /// </summary>
        bool SoundEnabled { get; set; }

        /// <summary>
        /// Indicates if music should be played while in game
        /// </summary>
        bool MusicEnabled { get; set; }

        /// <summary>
        /// disables all animations
        /// </summary>
        bool AnimationsDisabled { get; set; }

        /// <summary>
        /// Indicates if friend requests are accepted
        /// </summary>
        bool AllowFriendRequests { get; set; }

        /// <summary>
        /// Indicates which popup notification filter level is used.
        /// </summary>
        NotificationFilter PopupNotificationFilterLevel { get; set; }
        
        /// <summary>
        /// Indicates if the username has been validated.
        /// </summary>
        bool UsernameValidated { get; set; }

        /// <summary>
        /// Indicates if notifications of building should be sent
        /// </summary>
        bool NotificationBuildingFinishedEnabled { get; set; }

        /// <summary>
        /// Indicates if notifications of breeding should be sent
        /// </summary>
        bool NotificationBreedingCompleteEnabled { get; set; }

        /// <summary>
        /// Indicates if notifications about expiring jobs should be sent
        /// </summary>
        bool NotificationTaskExpiredEnabled { get; set; }

        /// <summary>
        /// Indicates if notifications of upgrades should be sent
        /// </summary>
        bool NotificationUpgradeFinishedEnabled { get; set; }

        /// <summary>
        /// Indicates if low memory particle -mode is active
        /// </summary>
        bool LowMemoryActive { get; set; }

        /// <summary>
        /// Auto Zoom Strength
        /// </summary>
        AutoZoomStrength PlacementZoomStrength { get; set; }
    }
}
