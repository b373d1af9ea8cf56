using System.Linq;
using GalsaNia.Code.Scripts.DebugView;
using GalsaNia.Code.Scripts.DebugView.DebugModes;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Avatar;
using GalsaNia.Quatatia.Modules.Avatar.Scripts;
using GalsaNia.Quatatia.Modules.Credits;
using GalsaNia.Quatatia.Modules.Friends.Scripts;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.PhotoShare;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Modules.Settings.Scripts;
using GalsaNia.Quatatia.Modules.Sound.Scripts;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Modules.Windows.Scripts;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.WebServices.Batches;
using Newtonsoft.Json.Linq;
using Quatatia.Tests.Start;
using UnityEngine;
using UnityEngine.Audio;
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
            // The extra half second lets the fetched reward reach the client's balance.
            _game.RunFor(0.5);
            return reward;
        }

        [Fact]
        public void TheSupportsRewardIsGrantedOnce()
        {
            FetchedSupportReward();

            // The debug test's grants are subtracted so this holds in either order. For example,
            // if that test ran first, the server holds 60 and 60 - 25 = 35.
            Assert.Equal(20 + 15, _game.Server.State.Balance("premium") - DebugGranted);
            // The client's balance is a uint and the server's is an int; the two must agree.
            Assert.Equal(_game.Server.State.Balance("premium"), (int)Premium);
        }

        [Fact]
        public void TheDebugViewGrantsPremiumAndThenCreatesADailyTaskThroughItsIndex()
        {
            FetchedSupportReward();
            var view = Object.FindObjectOfType<DebugView>();
            uint premium = Premium;
            int server = _game.Server.State.Balance("premium");

            // from the index, the actions: executed before one is chosen, nothing is sent; then premium granted
            GUIInput.Click("Debug");
            _game.RunFor(0.2);
            GUIInput.Click("Actions");
            _game.RunFor(0.2);
            Assert.Equal("Actions", view.CurrentMode.Name);
            GUIInput.Click("Execute Action");
            _game.RunFor(0.2);
            GUIInput.Click("GrantBalanceAction");
            GUIInput.Type("Amount:", "25");
            GUIInput.Type("Currency:", "Premium");
            GUIInput.Click("Execute Action");
            // The test waits on the server's balance changing, not on a fixed time.
            _game.RunUntil(() => _game.Server.State.Balance("premium") != server);

            Assert.Equal(premium + 25, Premium);
            Assert.Equal(server + 25, _game.Server.State.Balance("premium"));
            // The grant is recorded here so the support test can subtract it.
            DebugGranted += 25;

            // back to the index, the daily tasks: one created on the server and handed to the client
            var tasks = _game.Service<ITaskManager>();
            // The count is taken beforehand so the wait below ends only once a new task arrives.
            int held = tasks.GetTasks().Count();
            GUIInput.Click("Index");
            _game.RunFor(0.2);
            Assert.IsType<IndexDebugMode>(view.CurrentMode);
            GUIInput.Click("DailyTasks");
            _game.RunFor(0.2);
            Assert.Equal("DailyTasks", view.CurrentMode.Name);
            GUIInput.Click("daily_buy_tree");
            GUIInput.Click("Create DailyTask");
            _game.RunUntil(() => tasks.GetTasks().Count() > held);

            // This relies on the created task being listed last.
            ITask daily = tasks.GetTasks().Last();
            Assert.Equal("daily_buy_tree", daily.DailyTaskTemplateId.Value);
            // The server's task is matched to the client's by _id.
            Assert.Equal("daily_buy_tree", (string)_game.Server.State.User["Tasks"].Single(t => (string)t["_id"] == daily.Id.Value)["daily_task_template_id"]);
            GUIInput.Click("X");
            _game.RunFor(0.2);
            // "X" closes the debug view.
            Assert.False(view.ViewEnabled);
        }

        private Navigator Navigator
        {
            get { return Object.FindObjectOfType<Navigator>(); }
        }

        /// <summary>The window the navigator shows once it is of the type.</summary>
        private T Window<T>() where T : Component
        {
            // The navigator is looked up again on every access, and the wait lasts until the
            // current screen is of type T.
            _game.RunUntil(() => Navigator.CurrentNavigate != null && Navigator.CurrentNavigate.ScreenType == typeof(T));
            return Navigator.GetComponentInChildren<T>();
        }

        /// <summary>Sends the player's batch each frame (the batch timer sends it every 15 s) until the condition
        /// holds.</summary>
        private void Sent(System.Func<bool> done)
        {
            // Executing the batch every frame avoids the 15 s wait for the timer.
            ExecutionBatch batch = _game.Service<IBatchManager>().LazyBatch;
            _game.RunUntil(() =>
            {
                batch.Execute();
                return done();
            });
        }

        /// <summary>The tabs (WindowMenuButtons) of the window the navigator shows once it is of the type.</summary>
        private WindowMenuButtons Tabs<T>() where T : Component
        {
            return Window<T>().GetComponentInChildren<WindowMenuButtons>();
        }

        [Fact]
        public void TheSettingsAndTheAvatarAreSavedAndAPhotoShared()
        {
            FetchedSupportReward();
            var menu = Object.FindObjectOfType<MenuButtons>();
            // the settings button shows the info window, its tabs the settings: the volume sliders set (to the mixer,
            // their percentages shown), the placement zoom's slider (its percentage), the sound and music switched off
            // by their toggles (which no field names), saved as the window closes, the mixer muted
            GameStart.Tap(menu, menu.ShowSettings);
            // Each Tabs call waits again for the info window.
            GameStart.Tap(Tabs<InfoWindow>(), Tabs<InfoWindow>().ShowSettings);
            SettingsWindow settings = Window<SettingsWindow>();
            // Each value maps to asserted results: sound -1 gives -10 on the mixer and 47%, music
            // -0.5 gives about -3.16 and 73%, and zoom 2 gives 66%, Medium, and 2 on the server.
            settings.SoundSlider.value = -1f;
            settings.MusicSlider.value = -0.5f;
            settings.PlacementZoomSlider.value = 2f;
            settings.transform.Find("SoundToggle").GetComponent<Toggle>().isOn = false;
            settings.transform.Find("MusicToggle").GetComponent<Toggle>().isOn = false;
            float sound, music;
            AudioMixer mixer = Object.FindObjectOfType<SoundConfig>().MasterMixer;
            mixer.GetFloat("SFXVolume", out sound);
            mixer.GetFloat("MusicVolume", out music);
            Assert.Equal(-10f, sound);
            // The music volume is compared to 2 decimal places.
            Assert.Equal(-3.16f, music, 2);
            Assert.Equal(new[] { "47%", "73%", "66%" }, new[] { settings.SoundText.text, settings.MusicText.text, settings.ZoomText.text });
            GameStart.Tap(settings, settings.OnCloseClicked);
            // The settings are saved as the window closes, so the test waits on the server's copy.
            _game.RunUntil(() => (bool)_game.Server.State.User["Settings"]["sound_enabled"] == false);
            Assert.False(_game.Service<ISettingsManager>().Settings.SoundEnabled);
            Assert.False(_game.Service<ISettingsManager>().Settings.MusicEnabled);
            Assert.False((bool)_game.Server.State.User["Settings"]["music_enabled"]);
            Assert.Equal(AutoZoomStrength.Medium, _game.Service<ISettingsManager>().Settings.PlacementZoomStrength);
            Assert.Equal(2, (int)_game.Server.State.User["Settings"]["placement_zoom_strength"]);
            // the popups' filter, not touched, stays as it was (no filter)
            Assert.Equal(0, (int)_game.Server.State.User["Settings"]["popup_notification_filter"]);
            mixer.GetFloat("SFXVolume", out sound);
            mixer.GetFloat("MusicVolume", out music);
            // With both toggles off, the mixer sits at -80 whatever the sliders were set to.
            Assert.Equal(new[] { -80f, -80f }, new[] { sound, music });

            // again from the settings button: the tabs lead to the credits, the notifications window (a notification's
            // toggle tapped on, saved as the next tab hides the window) and the avatar window (its gender toggle
            // tapped, and its hair toggle, which shows the hair colours: from their list the black hair the player
            // owns chosen and confirmed; saved as the window closes)
            GameStart.Tap(menu, menu.ShowSettings);
            GameStart.Tap(Tabs<InfoWindow>(), Tabs<InfoWindow>().ShowCredits);
            GameStart.Tap(Tabs<CreditsWindow>(), Tabs<CreditsWindow>().ShowNotifications);
            NotificationsWindow notifications = Window<NotificationsWindow>();
            Assert.False(notifications.ToggleNotificationsBuildingFinished.isOn);
            notifications.ToggleNotificationsBuildingFinished.OnPointerClick(new PointerEventData(EventSystem.current));
            GameStart.Tap(Tabs<NotificationsWindow>(), Tabs<NotificationsWindow>().ShowAvatar);
            AvatarWindow avatar = Window<AvatarWindow>();
            Assert.NotNull(avatar.AvatarView.GameEntity);
            Assert.False(avatar.ColorPicker.activeSelf);
            // the shoes' tab lists the player's shoes; the skin button shows the skin colours, cancelled
            avatar.transform.Find("EquipmentTabs/Shoes").GetComponent<Toggle>().isOn = true;
            // Slots with no equipment are skipped.
            Assert.Equal(new[] { "avatar_shoes_brown" }, avatar.EquipmentList.GetComponentsInChildren<EquipmentGroupViewModel>().Where(v => v.Equipment != null).Select(v => v.Equipment.ProductTemplate.Id.Value));
            Button skin = avatar.transform.Find("SkinButton").GetComponent<Button>();
            GameStart.Tap(skin, skin.onClick.Invoke);
            Assert.True(avatar.ColorPicker.activeSelf);
            Assert.Equal(new[] { "avatar_skin_light" }, avatar.ColorList.GetComponentsInChildren<EquipmentViewModel>().Where(v => v.Equipment != null).Select(v => v.Equipment.ProductTemplate.Id.Value));
            Button cancel = avatar.ColorPicker.transform.Find("CancelButton").GetComponent<Button>();
            GameStart.Tap(cancel, cancel.onClick.Invoke);
            Assert.False(avatar.ColorPicker.activeSelf);
            avatar.GenderToggle.OnPointerClick(new PointerEventData(EventSystem.current));
            avatar.HairToggle.OnPointerClick(new PointerEventData(EventSystem.current));
            // Single means exactly one black hair entry must be listed.
            EquipmentViewModel black = avatar.ColorList.GetComponentsInChildren<EquipmentViewModel>().Single(v => v.Equipment.ProductTemplate.Id == "avatar_hair_black");
            GameStart.Tap(black, black.OnClick);
            Button confirm = avatar.ColorPicker.transform.Find("ConfirmButton").GetComponent<Button>();
            GameStart.Tap(confirm, confirm.onClick.Invoke);
            Assert.False(avatar.ColorPicker.activeSelf);
            GameStart.Tap(avatar, avatar.OnCloseClicked);
            // The avatar is saved through the player's batch, so both keys must arrive on the
            // server before the test goes on.
            Sent(() => (string)_game.Server.State.User["Avatar"]["Gender"] == "Female" && (string)_game.Server.State.User["Avatar"]["hair_id"] == "avatar_hair_black");
            Assert.Equal(Gender.Female, _game.Service<IAvatarManager>().Avatar.Gender);
            Assert.Equal("avatar_hair_black", _game.Service<IAvatarManager>().Avatar.HairId);
            Assert.True(_game.Service<ISettingsManager>().Settings.NotificationBuildingFinishedEnabled);
            Assert.True((bool)_game.Server.State.User["Settings"]["notification_building_finished_enabled"]);
            // Only the tapped toggle changes; the breeding one stays off.
            Assert.False((bool)_game.Server.State.User["Settings"]["notification_breeding_complete_enabled"]);

            // the photo mode from the advisor's context menu (its photo button), which hides the HUD, cancelled (the HUD
            // shows again); then again, a photo taken and shared
            System.Action photoMode = () =>
            {
                GameStart.Tap(menu, menu.FocusAdvisor);
                _game.RunUntil(() => Object.FindObjectOfType<AdvisorContextMenu>() != null);
                GameStart.Tap(Object.FindObjectOfType<AdvisorContextMenu>().GetComponentsInChildren<ContextMenuButton>()
                    .Single(b => b.Config.Icon == "icon_take_screenshot"));
            };
            // PhotoShareUi, its PhotoUi field and its OnCancel and OnPhotoButtonClicked methods
            // are reached by name through reflection. Renaming any of them breaks this test at run
            // time, not at compile time.
            var photoUi = Object.FindObjectsOfType<MonoBehaviour>().First(b => b.GetType().Name == "PhotoShareUi");
            Transform photoButtons = ((GameObject)photoUi.GetType().GetField("PhotoUi").GetValue(photoUi)).transform;
            photoMode();
            // The HUD counts as hidden only when both the menu and the balance widget are
            // inactive.
            Assert.False(menu.gameObject.activeInHierarchy || BalanceWidget.Instance.gameObject.activeInHierarchy);
            GameStart.Tap(photoButtons, () => photoUi.GetType().GetMethod("OnCancel").Invoke(photoUi, null));
            Assert.True(menu.gameObject.activeInHierarchy && BalanceWidget.Instance.gameObject.activeInHierarchy);
            photoMode();
            GameStart.Tap(photoButtons, () => photoUi.GetType().GetMethod("OnPhotoButtonClicked").Invoke(photoUi, null));
            PhotoShareNotification photo = _game.PopupShown<PhotoShareNotification>();
            // The popup's last button is the one that shares, which is why the server's
            // photos_shared counter is awaited next.
            photo.GetComponentsInChildren<Button>().Last().OnPointerClick(new PointerEventData(EventSystem.current));
            // The cast to int? gives null while the key is missing instead of throwing, so the
            // wait can keep polling.
            Sent(() => (int?)_game.Server.State.User["Statistics"]["photos_shared"] == 1);
            Assert.Equal(1f, _game.Service<GalsaNia.Quatatia.Modules.Statistics.IStatistics>().Stats["photos_shared"]);
        }

        [Fact]
        public void ATakenUserNameIsRefusedAndAFreeOneSet()
        {
            FetchedSupportReward();
            IUserManager users = _game.Service<IUserManager>();
            // the friends window asks a player whose name is not validated yet (the data's new player) for one
            GameStart.Tap(MenuButtons.Instance, MenuButtons.Instance.ShowFriends);
            ChangeUserNameNotification popup = _game.PopupShown<ChangeUserNameNotification>();
            // nothing typed but a blank, the name cannot be sent; a taken one typed and sent is refused
            popup.Input.text = " ";
            // The label shows the blank, but the button stays disabled.
            Assert.Equal(" ", popup.InputLabel.text);
            Assert.False(popup.Button.interactable);
            // The first login in the server's friends data is a name that is already taken.
            popup.Input.text = (string)_game.Server.State.Friends["users"][0]["login"];
            GameStart.Tap(popup.Button, popup.ChangeUserName);
            // The button is enabled again once the server's answer arrives.
            _game.RunUntil(() => popup.Button.interactable);

            Assert.Equal("Name taken", popup.Title.text);
            // After the refusal, the name on both client and server is unchanged and still not
            // validated.
            Assert.Equal("Player", users.User.Username);
            Assert.Equal("Player", (string)_game.Server.State.User["login"]);
            Assert.False(_game.Service<ISettingsManager>().Settings.UsernameValidated);

            popup.Input.text = "Zookeeper Kim";
            GameStart.Tap(popup.Button, popup.ChangeUserName);
            _game.RunUntil(() => users.User.Username == "Zookeeper Kim");
            Assert.Equal("Zookeeper Kim", (string)_game.Server.State.User["login"]);
            Assert.True(_game.Service<ISettingsManager>().Settings.UsernameValidated);
            // the settings button's info window shows the name set
            GameStart.Tap(MenuButtons.Instance, MenuButtons.Instance.ShowSettings);
            InfoWindow info = Window<InfoWindow>();
            // The info window prefixes the login with "Name: ".
            Assert.Equal("Name: Zookeeper Kim", info.Login.text);
            GameStart.Tap(info, info.OnCloseClicked);
        }
    }
}
