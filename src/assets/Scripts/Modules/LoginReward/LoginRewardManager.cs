/*
 * Coordinates login rewards. The template request stores templates sorted by days not played. When
 * user data arrives it keeps the pending reward template ids, shows the reward popup if any are
 * pending, and schedules one push notification per template. Fetch turns the pending ids into
 * reward actions and runs FetchLoginRewardCommand on the same data object, which clears the ids.
 * The template response must arrive before user data, because pending ids are resolved against
 * _templates.
 */
using GalsaNia.Quatatia.Modules.PushNotifications;
using GalsaNia.Quatatia.Modules.Templates;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using GalsaNia.Quatatia.User.Messages;
using System.Collections.Generic;
using GalsaNia.Quatatia.Services;
using GalsaNia.Core.Messages;
using System.Linq;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Helper;
using System;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Core.Application;

namespace GalsaNia.Quatatia.Modules.LoginReward {
    public class LoginRewardManager : InitializableService, ITemplateRequester, ILoginRewardManager {
        private VOLoginRewardData _rewardData;
        private IEnumerable<VOLoginRewardTemplate> _templates;
        private IPushNotificationsManager _pnManager;
	    private bool _tutorialFinished;

        public LoginRewardManager(IMessageBus bus, IPushNotificationsManager notificationsManager) : base(bus) {
            this._pnManager = notificationsManager;
            // The handler is subscribed here, and user data delivered earlier is not seen.
            this._bus.Subscribe<UserDataReceivedMessage>(OnUserReceived);
        }

        public VOLoginRewardData LoginRewardData => _rewardData;

        protected override void InitializeSelf() {
            IsInitializedSelf = true;
        }

        protected override void DeInitializeSelf() { }

        public void Fetch() {
            List<IAction> rewards = GetRewards();
            FetchLoginRewardCommand fetchLoginRewardCommand = new FetchLoginRewardCommand(this._rewardData, rewards);
            fetchLoginRewardCommand.Execute();
        }

        private List<IAction> GetRewards() {
            // Null ids mean nothing is pending, including after a fetch has cleared them.
            if(_rewardData.TemplateIds == null) {
                return null;
            }

            var rewards = new List<IAction>();
            // Flattens the rewards of every pending template in id order into one list.
            foreach(int templateId in _rewardData.TemplateIds) {
                VOLoginRewardTemplate template = GetTemplate(templateId);
                foreach(VOAction voact in template.Rewards) {
                    rewards.Add(voact);
                }
            }
            return rewards;
        }

        private VOLoginRewardTemplate GetTemplate(int id) {
            VOLoginRewardTemplate[] ch = _templates.ToArray();
            // Looks the template up by Id, and returns null when it is not known.
            return _templates.FirstOrDefault(t => t.Id == id);
        }

        void OnUserReceived(UserDataReceivedMessage msg) {
            this._rewardData = msg.UserData.LoginReward;

            // The popup appears only when there is data with a non-null id array.
            if(this._rewardData != null && this._rewardData.TemplateIds != null) {
                ShowPopup();
            }

	        _tutorialFinished = msg.UserData.TutorialFinished;
	        SendAllPushNotifications();
        }

        void ShowPopup() {
            var config = new NotificationConfig(typeof(LoginRewardNotification), new NotificationButton[0], new LoginRewardNotificationData {
                Rewards = GetRewards()
            });
            _bus.Publish(new ShowPopupMessage(this, config));
        }

        public ITemplateRequest GetRequest() {
            var request = new TemplateRequest<GetLoginRewardTemplatesResponse>(OnGetRewardTemplatesResult, "user", "getLoginRewardTemplates");
            return request;
        }

        private void OnGetRewardTemplatesResult(GetLoginRewardTemplatesResponse result, bool loadedFromCache) {
            // Ascending order, so templates for fewer days away are scheduled first.
            _templates = result.Templates.OrderBy(t => t.DaysNotPlayed);
        }

		private void SendAllPushNotifications() {
			// No push notifications are scheduled until the tutorial is finished.
			if(_tutorialFinished) {
				foreach(VOLoginRewardTemplate templ in _templates){
					// Days are turned into seconds from now. For example, DaysNotPlayed 3 adds 3 *
					// 86400 = 259200 seconds.
					DateTime pnSendDate = new EpochTime(EpochTime.NOW().ToLong() + templ.DaysNotPlayed * 24 * 60 * 60).DateTime;
					// The notification id is DaysNotPlayed * 100, so 3 days gives 300. Text keys
					// embed the template Id.
					_pnManager.SendNotification(PushNotificationType.LoginReward, Loca.Get("push_notification_login_reward_title"), Loca.Get("push_notification_login_reward_" + templ.Id + "_text"), pnSendDate, (MongoId)(templ.DaysNotPlayed*100));
				}
			}
		}

        /// <summary>
        /// Notifies the server, then reschedules all push notifications from the current time.
        /// </summary>
        public void UpdateNotificationsAndNotifyServer() {
            UpdateLoginRewardCommand command = new UpdateLoginRewardCommand();
            command.Execute();

			SendAllPushNotifications ();
        }
    }
}
