using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Settings
{
    /// <summary>
    /// To acces user settings and save them
    /// </summary>
    public interface ISettingsManager
    {
        /// <summary>
        /// Returns the settings of the current user
        /// </summary>
        ISettings Settings { get; set; }

        /// <summary>
        /// The volume of music that should be played.
        /// </summary>
        float MusicVolume { get; set; }

        /// <summary>
        /// The volume of sound effects that should be played.
        /// </summary>
        float SFXVolume { get; set; }

        /// <summary>
        /// Saves new settings to the server
        /// </summary>
        /// <param name="settings">Object with all the new settings</param>
        void SaveSettings(ISettings settings);

        /// <summary>
        /// Gets the avatars.
        /// </summary>
        IEnumerable<string> GetAvatars();

        /// <summary>
        /// Changes the friend feature enabled.
        /// </summary>
        /// <param name="value">if set to <c>true</c> [value].</param>
        void ChangeFriendFeatureEnabled(bool value);
    }
}
