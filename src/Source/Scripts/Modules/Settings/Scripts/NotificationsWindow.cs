/*
 * Window for the four push-notification switches. Init takes the current settings and sets the
 * toggles from them, each change writes all four toggles back to the manager's settings, and
 * closing the window saves the settings through the manager, which sends them to the server.
 */
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Quatatia.Modules.Windows;

namespace GalsaNia.Quatatia.Modules.Settings.Scripts
{
    public class NotificationsWindow : BaseWindow
    {
        public Toggle ToggleNotificationsBuildingFinished;
        public Toggle ToggleNotificationsBreedingComplete;
        public Toggle ToggleNotificationsTaskExpired;
        public Toggle ToggleNotificationsUpgradeFinished;

        private ISettingsManager _settingsManager;
        private ISettings _settings;

        private void RefreshSettings()
        {
            ToggleNotificationsBuildingFinished.isOn = _settings.NotificationBuildingFinishedEnabled;
            ToggleNotificationsBreedingComplete.isOn = _settings.NotificationBreedingCompleteEnabled;
            ToggleNotificationsTaskExpired.isOn = _settings.NotificationTaskExpiredEnabled;
            ToggleNotificationsUpgradeFinished.isOn = _settings.NotificationUpgradeFinishedEnabled;
        }

        /// <summary>
        /// Writes through _settingsManager.Settings, which is the object taken in Init unless the
        /// manager's settings were replaced in the meantime.
        /// </summary>
        public void OnNotificationsValuesChanged()
        {
            _settingsManager.Settings.NotificationBuildingFinishedEnabled = ToggleNotificationsBuildingFinished.isOn;
            _settingsManager.Settings.NotificationBreedingCompleteEnabled = ToggleNotificationsBreedingComplete.isOn;
            _settingsManager.Settings.NotificationTaskExpiredEnabled = ToggleNotificationsTaskExpired.isOn;
            _settingsManager.Settings.NotificationUpgradeFinishedEnabled = ToggleNotificationsUpgradeFinished.isOn;
        }

        protected override void registerServices()
        {
            base.registerServices();

            _settingsManager = _serviceLocator.GetService<ISettingsManager>();
        }

        protected override void Init()
        {
            base.Init();

            _settings = _settingsManager.Settings;

            RefreshSettings();
        }

        protected override void DeInit()
        {
            // Saves the object taken in Init; this also makes it the manager's current settings
            // and publishes a change message.
            _settingsManager.SaveSettings(_settings);

            base.DeInit();
        }
    }
}
