/*
 * Popup that lets the user pick a new name and sends it to the user manager. While the server has
 * not answered, the popup refuses to close and its button stays disabled. On the reply it either
 * reports that the name exists and re-enables the button, or closes and shows a confirmation
 * popup. That popup's OK saves avatar changes and navigates to FriendsWindow. A gender toggle
 * flips the avatar's gender in the meantime.
 */
using System;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Avatar;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.Messages;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts {
    public class ChangeUserNameNotification : AbstractNotification<StandardNotificationData> {
        public Text Title;
        public Text InputLabel;
        public Text Content;
        public InputField Input;
        public Button Button;

        private IUserManager _userManager;
        private IAvatarManager _avatarManager;
        private VOAvatar _avatar;

        public bool UserNameChanged { get; private set; }

        /// <summary>
        /// Set by ChangeUserName and cleared on the server reply. Close checks it to keep the popup
        /// open while a request is pending.
        /// </summary>
        private bool _waitingForServer;
        
        protected override void registerServices() {
            base.registerServices();
            _userManager = _serviceLocator.GetService<IUserManager>();
            _avatarManager = _serviceLocator.GetService<IAvatarManager>();
        }

        protected override void Init() {
            base.Init();
            // The subscription is registered for cleanup so it ends with this popup.
            AddSubscribtionForCleanup(_bus.Subscribe<UserNameChangedMessage>(OnUserNameChanged));
        }

        protected override void ProcessData(StandardNotificationData data) {
            Title.text = data.Title;
            Content.text = data.Content;
            _onClose = data.OnClose;
            // Called once after the data arrives so the button starts disabled when the label is
            // empty.
            OnInputChanged();
        }

        public void OnInputChanged() {
            // Whitespace-only text counts as empty, so "  " keeps the button disabled.
            Button.interactable = !String.IsNullOrEmpty(InputLabel.text.Trim());
        }

        public void ChangeUserName() {
            // The button is disabled while the request is pending, which stops a second request
            // from being sent before the reply.
            Content.text = Loca.Get("popup_waiting_for_user_name_change");

            _waitingForServer = true;
            Button.interactable = false;
            _userManager.ChangeUserName(InputLabel.text);
        }

        private void OnUserNameChanged(UserNameChangedMessage msg) {
            // The flag must be cleared before Close below, because Close is ignored while it is
            // set.
            _waitingForServer = false;
            UserNameChanged = msg.Response.Success;
            // Only the user_exists state keeps this popup open with the existing-name texts. Any
            // other state takes the closing branch.
            if (msg.Response.State == "user_exists") {
                Content.text = Loca.Get("popup_name_already_exists_description");
                Title.text = Loca.Get("popup_name_already_exists_title");
                Button.interactable = true;
            } else {
                Close();
                var nConfig = new NotificationConfig(typeof(StandardNotification),
                    new[] {
                        new NotificationButton(
                            Loca.Get("alert_button_ok"),
                            OnOkClicked,
                            NotificationButtonType.Standard
                            )
                    },
                    new StandardNotificationData {
                        Title = Loca.Get("popup_name_changed_successful_title"),
                        Content = Loca.Get("popup_name_changed_successful_content",
                            "name", msg.Response.Username),
                        Icon = "char_advisor_medium"
                    });

                _bus.Publish(new ShowPopupMessage(this, nConfig));    
            }
        }

        public void OnGenderToggleValueChange() {
            // Toggling swaps Male and Female on the avatar model. Nothing is saved until
            // OnOkClicked calls SaveChanges.
            _avatar = _avatarManager.Avatar;
            _avatar.Gender = _avatar.Gender == Gender.Male ? Gender.Female : Gender.Male;
        }

        private void OnOkClicked(INotification notification) {
            _avatarManager.SaveChanges();
            _bus.Publish(new Navigate(
                this,
                typeof(FriendsWindow)));
        }

        /// <summary>
        /// While a request is pending, close requests are ignored so the reply still reaches an
        /// open popup.
        /// </summary>
        public override void Close() {
            if (!_waitingForServer) {
                base.Close();
            }
        }
    }
}
