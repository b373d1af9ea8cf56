/*
 * Holds the current settings and the audio volumes. Settings arrive with the user data, and each
 * assignment of Settings publishes SettingsChangedMessage. SaveSettings assigns the settings,
 * sends a save command and flushes PlayerPrefs. Volumes live in PlayerPrefs and are pushed to the
 * audio managers whenever set. A memory warning turns on low-memory mode and leaves a flag that
 * shows a hint on a later AllInitializedMessage.
 */
using System.Collections.Generic;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Settings.Commands;
using GalsaNia.Quatatia.Modules.Settings.Messages;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.Messages;
using UnityEngine;
using System.Linq;
using GalsaNia.Quatatia.Modules.Construction;

namespace GalsaNia.Quatatia.Modules.Settings
{
    public class SettingsManager : InitializableService, ISettingsManager
    {
        public const string PLAYER_PREFS_LOW_MEMORY_ACTIVE = "low_memory_active";
        public const string PLAYER_PREFS_SHOW_LOW_MEMORY_HINT = "show_low_memory_hint";

        private List<string> _avatars;

        private ISettings _settings;
        private IMusicManager _musicManager;
        private ISoundManager _soundManager;
        private float _musicVolume;
        private float _sfxVolume;
        private IProductManager _products;

        public SettingsManager (IMessageBus bus, ISoundManager soundManager, IMusicManager musicManager, IProductManager products) : base(bus)
        {
            _soundManager = soundManager;
            _musicManager = musicManager;
            _products = products;

            // Defaults when nothing is stored: music -12, effects 0. Assigning through the
            // properties also pushes each value to its audio manager and writes it back to
            // PlayerPrefs.
            MusicVolume = PlayerPrefs.HasKey("music_volume") == false ? -12 : PlayerPrefs.GetFloat("music_volume");
            SFXVolume = PlayerPrefs.HasKey("sfx_volume") == false ? 0 : PlayerPrefs.GetFloat("sfx_volume");

            // Subscribed in the constructor, so settings can arrive before InitializeSelf; this
            // subscription is not registered for cleanup.
            _bus.Subscribe<UserDataReceivedMessage> ( OnUserReceived );
        }

        #region ISettingsManager implementation

        public ISettings Settings
        {
            get
            {
                return _settings;
            }
            set
            {
                _settings = value;
                // Published even when the same object is assigned again, as SaveSettings does.
                _bus.Publish(new SettingsChangedMessage(this, Settings));
            }
        }

        public float MusicVolume
        {
            get
            {
                return _musicVolume;
            }
            set
            {
                _musicVolume = value;
                _musicManager.MusicVolume = value;
                PlayerPrefs.SetFloat("music_volume", value);
            }
        }

        public float SFXVolume
        {
            get
            {
                return _sfxVolume;
            }
            set
            {
                _sfxVolume = value;
                _soundManager.SFXVolume = value;
                PlayerPrefs.SetFloat("sfx_volume", value);
            }
        }

        #endregion

        public override int PriorityNum
        {
            get
            {
                return 7;
            }
        }

        private void OnUserReceived(UserDataReceivedMessage obj)
        {
            Settings = obj.UserData.Settings;
            // Stored locally as "True" or "False", the same form SaveSettingsCommand writes.
            PlayerPrefs.SetString(PLAYER_PREFS_LOW_MEMORY_ACTIVE, _settings.LowMemoryActive.ToString());
            PlayerPrefs.Save();
        }

        protected override void DeInitializeSelf()
        {
        }

        protected override void InitializeSelf()
        {
            IsInitializedSelf = true;

            AddSubscribtionForCleanup(_bus.Subscribe<MemoryWarningReceivedMessage>(OnMemoryWarningReceived));

            AddSubscribtionForCleanup(_bus.Subscribe<AllInitializedMessage>(OnAppIntialized));
        }

        private void OnAppIntialized(AllInitializedMessage obj)
        {
            // bool.Parse reads the string written by OnMemoryWarningReceived. The flag is reset to
            // "false" before the popup, so the hint shows only once.
            if (PlayerPrefs.HasKey(PLAYER_PREFS_SHOW_LOW_MEMORY_HINT) && bool.Parse(PlayerPrefs.GetString(PLAYER_PREFS_SHOW_LOW_MEMORY_HINT)))
            {
                PlayerPrefs.SetString(PLAYER_PREFS_SHOW_LOW_MEMORY_HINT, "false");
                PlayerPrefs.Save();
                _bus.Publish<ShowPopupMessage>(new ShowTextMessage(this, Loca.Get("low_memory_active_hint_text"), Loca.Get("low_memory_active_hint_title"), "icon_attention"));
            }
        }

        private void OnMemoryWarningReceived(MemoryWarningReceivedMessage obj)
        {
            // Only the first warning while low-memory mode is off has any effect; later warnings
            // change nothing.
            if (_settings.LowMemoryActive == false)
            {
                _settings.LowMemoryActive = true;
                PlayerPrefs.SetString(PLAYER_PREFS_LOW_MEMORY_ACTIVE, _settings.LowMemoryActive.ToString());
                PlayerPrefs.SetString(PLAYER_PREFS_SHOW_LOW_MEMORY_HINT, _settings.LowMemoryActive.ToString());
                // SaveSettings ends with PlayerPrefs.Save, which also stores both strings set
                // above.
                SaveSettings(Settings);
            }
        }

        public void ChangeFriendFeatureEnabled(bool value)
        {
            Settings.AllowFriendRequests = value;

            SaveSettings(Settings);
        }

        public void SaveSettings(ISettings settings)
        {
            Settings = settings;

            SaveSettingsCommand command = new SaveSettingsCommand(Settings);
            command.Execute();

            PlayerPrefs.Save();
        }

        public IEnumerable<string> GetAvatars()
        {
            // Built on the first call from product templates whose construction plan is in the
            // Animal category, taking each template's Skin as an avatar id. Later calls return the
            // cached list.
            if (_avatars == null)
            {
                _avatars = new List<string>();

                var openAvatars = _products.GetTemplates().Where(e => e.HasExtensionData<IConstructionPlan>() && e.GetExtensionData<IConstructionPlan>().Category == ConstructionCategory.Animal);
                _avatars = openAvatars.Select(e => e.Skin).ToList();
            }

            return _avatars;
        }
    }
}
