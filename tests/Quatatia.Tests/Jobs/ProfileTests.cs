using System.Linq;
using GalsaNia.Code.Scripts.DebugView;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Avatar;
using GalsaNia.Quatatia.Modules.Avatar.Scripts;
using GalsaNia.Quatatia.Modules.Credits;
using GalsaNia.Quatatia.Modules.Friends.Scripts;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.PhotoShare;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Modules.Settings.Scripts;
using GalsaNia.Quatatia.Modules.Sound.Scripts;
using GalsaNia.Quatatia.Modules.Windows.Messages;
using GalsaNia.Quatatia.Modules.Windows.Scripts;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.WebServices.Batches;
using Newtonsoft.Json.Linq;
using Quatatia.Tests.Start;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Quatatia.Tests.Jobs
{
    /// <summary>
    /// Jobs 17 and 18 from the start: settings, profile, support, photo; the debug view and its modes.
    /// </summary>
    [Collection("Engine loop")]
    public class ProfileTests : IClassFixture<GameStart>
    {
        private readonly GameStart _game;

        public ProfileTests(GameStart game)
        {
            _game = game;
        }

        // what the debug view's test granted (the tests share the start)
        private static int DebugGranted;

        private uint Premium
        {
            get { return _game.Service<IBalanceProvider>().GetBalance(Currency.Premium); }
        }

        /// <summary>The start's first simulation hands the support's reward to the client, which fetches it.</summary>
        private JObject FetchedSupportReward()
        {
            var reward = (JObject)_game.Server.State.User["support_rewards"][0];
            _game.RunUntil(() => reward["fetched"] != null);
            _game.RunFor(0.5);
            return reward;
        }

        [Fact]
        public void TheSupportsRewardIsGrantedOnce()
        {
            FetchedSupportReward();

            Assert.Equal(20 + 15, _game.Server.State.Balance("premium") - DebugGranted);
            Assert.Equal(_game.Server.State.Balance("premium"), (int)Premium);
        }

        [Fact]
        public void TheDebugViewExecutesAnActionThatGrantsPremium()
        {
            FetchedSupportReward();
            var view = Object.FindObjectOfType<DebugView>();
            uint premium = Premium;
            int server = _game.Server.State.Balance("premium");

            GUIInput.Click("Debug");
            _game.RunFor(0.2);
            GUIInput.Click("Actions");
            _game.RunFor(0.2);
            Assert.Equal("Actions", view.CurrentMode.Name);
            GUIInput.Click("GrantBalanceAction");
            GUIInput.Type("Amount:", "25");
            GUIInput.Type("Currency:", "Premium");
            GUIInput.Click("Execute Action");
            _game.RunUntil(() => _game.Server.State.Balance("premium") != server);

            Assert.Equal(premium + 25, Premium);
            Assert.Equal(server + 25, _game.Server.State.Balance("premium"));
            DebugGranted += 25;
        }

        private Navigator Navigator
        {
            get { return Object.FindObjectOfType<Navigator>(); }
        }

        /// <summary>The window the navigator shows once it is of the type.</summary>
        private T Window<T>() where T : Component
        {
            _game.RunUntil(() => Navigator.CurrentNavigate != null && Navigator.CurrentNavigate.ScreenType == typeof(T));
            return Navigator.GetComponentInChildren<T>();
        }

        /// <summary>Sends the player's batch each frame (the batch timer sends it every 15 s) until the condition
        /// holds.</summary>
        private void Sent(System.Func<bool> done)
        {
            ExecutionBatch batch = _game.Service<IBatchManager>().LazyBatch;
            _game.RunUntil(() =>
            {
                batch.Execute();
                return done();
            });
        }

        [Fact]
        public void TheSettingsAndTheAvatarAreSavedAndAPhotoShared()
        {
            FetchedSupportReward();
            // the settings button shows the info window, its tabs (WindowMenuButtons) the settings and the credits
            Object.FindObjectOfType<MenuButtons>().ShowSettings();
            Assert.Equal("Name: " + _game.Service<IUserManager>().User.Username, Window<InfoWindow>().Login.text);
            var tabs = new GameObject("tabs").AddComponent<WindowMenuButtons>();
            tabs.ShowSettings();
            SettingsWindow settings = Window<SettingsWindow>();
            settings.OnSoundVolumeChanged(-1f);
            settings.OnMusicVolumeChanged(-0.5f);
            settings.OnSoundToggleChanged(false);
            float sound, music;
            Object.FindObjectOfType<SoundConfig>().MasterMixer.GetFloat("SFXVolume", out sound);
            Object.FindObjectOfType<SoundConfig>().MasterMixer.GetFloat("MusicVolume", out music);
            Assert.Equal(-10f, sound);
            Assert.Equal(-3.16f, music, 2);
            settings.OnCloseClicked();
            _game.RunUntil(() => (bool)_game.Server.State.User["Settings"]["sound_enabled"] == false);
            Assert.False(_game.Service<ISettingsManager>().Settings.SoundEnabled);
            tabs.ShowCredits();
            Window<CreditsWindow>().OnCloseClicked();

            // the avatar window: the gender toggled and saved as the window closes
            _game.Service<IMessageBus>().Publish(new Navigate(this, typeof(AvatarWindow), NavigateAction.Show, WindowMode.ShowOverlay));
            AvatarWindow avatar = Window<AvatarWindow>();
            Assert.NotNull(avatar.AvatarView.GameEntity);
            avatar.OnGenderToggleValueChange();
            avatar.OnCloseClicked();
            Sent(() => (string)_game.Server.State.User["Avatar"]["Gender"] == "Female");
            Assert.Equal(Gender.Female, _game.Service<IAvatarManager>().Avatar.Gender);

            // a photo from the advisor's context menu, taken and shared
            _game.Service<IMessageBus>().Publish(new PhotoModeMessage(this));
            var photoUi = Object.FindObjectsOfType<MonoBehaviour>().First(b => b.GetType().Name == "PhotoShareUi");
            photoUi.GetType().GetMethod("OnPhotoButtonClicked").Invoke(photoUi, null);
            PhotoShareNotification photo = _game.PopupShown<PhotoShareNotification>();
            photo.GetComponentsInChildren<Button>().Last().OnPointerClick(new PointerEventData(EventSystem.current));
            Sent(() => (int?)_game.Server.State.User["Statistics"]["photos_shared"] == 1);
            Assert.Equal(1f, _game.Service<GalsaNia.Quatatia.Modules.Statistics.IStatistics>().Stats["photos_shared"]);
        }

        [Fact]
        public void ATakenUserNameIsRefusedAndAFreeOneSet()
        {
            FetchedSupportReward();
            IUserManager users = _game.Service<IUserManager>();
            _game.Service<ISettingsManager>().Settings.UsernameValidated = false;
            // the friends window asks a player whose name is not validated yet for one
            Object.FindObjectOfType<MenuButtons>().ShowFriends();
            ChangeUserNameNotification popup = _game.PopupShown<ChangeUserNameNotification>();
            // an empty name cannot be sent, a taken one is refused
            popup.InputLabel.text = " ";
            popup.OnInputChanged();
            Assert.False(popup.Button.interactable);
            popup.InputLabel.text = (string)_game.Server.State.Friends["users"][0]["login"];
            popup.OnInputChanged();
            popup.ChangeUserName();
            _game.RunUntil(() => popup.Button.interactable);

            Assert.Equal("Name taken", popup.Title.text);
            Assert.Equal("Player", users.User.Username);
            Assert.Equal("Player", (string)_game.Server.State.User["login"]);
            Assert.False(_game.Service<ISettingsManager>().Settings.UsernameValidated);

            popup.InputLabel.text = "Zookeeper Kim";
            popup.ChangeUserName();
            _game.RunUntil(() => users.User.Username == "Zookeeper Kim");
            Assert.Equal("Zookeeper Kim", (string)_game.Server.State.User["login"]);
            Assert.True(_game.Service<ISettingsManager>().Settings.UsernameValidated);
        }
    }
}
