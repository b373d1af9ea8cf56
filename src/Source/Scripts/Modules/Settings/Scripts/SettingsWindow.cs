/*
 * Main settings window. Volume sliders work on a logarithmic scale over negative stored values
 * that the manager pushes to the audio managers at once. The other controls edit the shared
 * settings object in place. DeInit applies the low-memory and visitor-popup choices and saves
 * everything through the manager. A game-settings popup and a delete-account confirmation are
 * raised on the message bus, with callbacks that apply the result.
 */
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Windows;
using System;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.User;
using GalsaNia.Core.Service;

namespace GalsaNia.Quatatia.Modules.Settings.Scripts
{
    public class SettingsWindow : BaseWindow
    {
        public Slider SoundSlider;
        public Slider MusicSlider;
        public Text SoundText;
        public Text MusicText;
        public Text ZoomText;

        public Toggle LowMemoryActive;
        public Toggle NewVisitorActive;

        public Slider PlacementZoomSlider;

        private ISettingsManager _settingsManager;
        private ISettings _settings;
        private ILocalization _loca;

        private string _selectedAvatarId;

        protected override void Init()
        {
            base.Init();

            _settings = _settingsManager.Settings;
            _selectedAvatarId = _settings.AvatarId;

            //Math.Log10(80) = 1.9 (using this value as the sliders' min value to have a logarithmic curve)
            SoundSlider.minValue = (float)-Math.Log10(80);
            SoundSlider.maxValue = 0f;
            MusicSlider.minValue = (float)-Math.Log10(80);
            MusicSlider.maxValue = 0f;

            RefreshSettings();
        }

        protected override void DeInit()
        {
            // Compared before being overwritten below, so the popup appears only when the
            // low-memory choice actually changed.
            if (_settings.LowMemoryActive != LowMemoryActive.isOn)
            {
                _bus.Publish<ShowPopupMessage>(new ShowTextMessage(this, Loca.Get("low_memory_setting_changed_text"), Loca.Get("low_memory_setting_changed_title"), "icon_attention"));
            }

            _settings.LowMemoryActive = LowMemoryActive.isOn;
            // Visitor popups on means no filter. Off sets the filter to exactly NewVisitor, which
            // drops any other filter bits.
            _settings.PopupNotificationFilterLevel = NewVisitorActive.isOn ? NotificationFilter.None : NotificationFilter.NewVisitor;

            _settingsManager.SaveSettings(_settings);

            base.DeInit();
        }

        protected override void registerServices()
        {
            base.registerServices();

            _settingsManager = _serviceLocator.GetService<ISettingsManager>();
            _loca = _serviceLocator.GetService<ILocalization>();
        }

        public void OnDeleteAccount()
        {
            // Only the first button has a callback, OnDeleteAccountClosed, which deletes the user;
            // cancel just closes the popup.
            NotificationButton[] buttons = new NotificationButton[2]
            {
                new NotificationButton(Loca.Get("alert_button_delete"), OnDeleteAccountClosed, NotificationButtonType.Standard),
                new NotificationButton(_loca.GetString("alert_button_cancel"), null, NotificationButtonType.Standard)
            };

            _bus.Publish<ShowPopupMessage>(new ShowTextMessage(this, Loca.Get("popup_delete_user_content"), Loca.Get("popup_delete_user_title"), string.Empty, buttons));
        }

        public void OnSoundToggleChanged(bool isOn)
        {
            _settings.SoundEnabled = isOn;
        }

        public void OnMusicToggleChanged(bool isOn)
        {
            _settings.MusicEnabled = isOn;
        }

        public void OnSoundVolumeChanged(float volume)
        {
            // The slider runs from -log10(80), about -1.9, up to 0. The absolute value v gives
            // -10^v, so the left end stores -80, the right end -1, and a slider value of -1 stores
            // -10.
            volume=Math.Abs(volume);
            float desibel=-(float)Math.Pow(10, volume);

            _settingsManager.SFXVolume = desibel;
            RefreshSoundText();
            ServiceLocator.Instance.GetService<ISoundManager>().PlaySound("button");
        }

        public void OnMusicVolumeChanged(float volume)
        {
            volume = Math.Abs(volume);
            float desibel = -(float)Math.Pow(10, volume);

            _settingsManager.MusicVolume = desibel;
            RefreshMusicText();
        }

        public void OnZoomStrenghtChanged(float value)
        {
            // The value is truncated to int and cast to the zoom enum, so the slider is expected
            // to move in whole steps.
            _settings.PlacementZoomStrength = (AutoZoomStrength)(int)value;
            RefreshZoomText();
        }

        public void OnGameSettingsClicked()
        {
            NotificationButton[] buttons = new NotificationButton[]
            {
                new NotificationButton(Loca.Get("alert_button_save"), OnSaveSettings, NotificationButtonType.Standard),
                new NotificationButton(_loca.GetString("alert_button_cancel"), null, NotificationButtonType.Standard)
            };

            GameSettingsNotificationData data = new GameSettingsNotificationData();
            data.Title = Loca.Get("game_settings_title");
            // The live settings object is passed; the popup's edits reach it only through the save
            // callback.
            data.Settings = _settings;

            _bus.Publish(new ShowPopupMessage(this, new NotificationConfig(typeof(GameSettingsNotification), buttons, data)));
        }

        private void RefreshSettings()
        {
            // Inverse of the volume mapping, -log10(|volume|): a stored -12 gives about -1.08. A
            // stored 0 gives positive infinity, which the slider clamps to its maximum of 0.
            SoundSlider.value = (float)-Math.Log10(Math.Abs(_settingsManager.SFXVolume));
            MusicSlider.value = (float)-Math.Log10(Math.Abs(_settingsManager.MusicVolume));
            LowMemoryActive.isOn = _settings.LowMemoryActive;
            NewVisitorActive.isOn = _settings.PopupNotificationFilterLevel == NotificationFilter.None;
            PlacementZoomSlider.value = (int)_settings.PlacementZoomStrength;

            RefreshMusicText();
            RefreshSoundText();
            RefreshZoomText();
        }

        private void RefreshSoundText()
        {
            // Percentage from the slider position: 0 gives 100% and -log10(80) gives 0%. For
            // example, -0.95 gives (1 - 0.95/1.903) * 100, which truncates to 50%.
            SoundText.text = (int)((1 - Math.Abs(SoundSlider.value) / Math.Log10(80)) *100) + "%";
        }

        private void RefreshMusicText()
        {
            MusicText.text = (int)((1 - Math.Abs(MusicSlider.value) / Math.Log10(80)) * 100) + "%";
        }

        private void RefreshZoomText()
        {
            // Each zoom step counts as 33%, rounded up: a value of 2 shows 66% and 3 shows 99%.
            ZoomText.text = (Mathf.CeilToInt(33 * PlacementZoomSlider.value)) + "%";
        }

        /// <summary>
        /// Reads back the toggles of the popup opened in OnGameSettingsClicked, using the inverse
        /// of the mapping in GameSettingsNotification.
        /// </summary>
        private void OnSaveSettings(INotification not)
        {
            GameSettingsNotification notification = not as GameSettingsNotification;

            _settings.AnimationsDisabled = !notification.Animations.isOn;
            _settings.PopupNotificationFilterLevel = notification.BlockMiniquests.isOn ? NotificationFilter.NewVisitor : NotificationFilter.None;
            // Keeps this window's visitor toggle in step, because DeInit later writes the filter
            // back from that toggle.
            NewVisitorActive.isOn = _settings.PopupNotificationFilterLevel == NotificationFilter.None;
            _settings.AllowFriendRequests = !notification.BlockInvites.isOn;
        }

        private void OnDeleteAccountClosed(INotification not)
        {
            _serviceLocator.GetService<IUserManager>().DeleteUser();

            OnCloseClicked();
        }
    }
}
