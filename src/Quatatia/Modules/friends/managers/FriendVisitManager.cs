/*
 * Runs visits to friends' parks and pays out friend points. VisitFriend creates one
 * FriendParkVisit for an accepted friend, subscribes to its return and job-done events, and starts
 * it. A finished job leads to a star popup that offers either the next accepted friend not yet
 * helped or a return to the player's own park. That popup's config is kept so it can be shown
 * again, and it is cleared when the visit returns. Separately, FriendNewsReceived turns news
 * entries into point-fetch commands and shows how many friends helped.
 */
using System.Linq;
using GalsaNia.Quatatia.Modules.Avatar;
using GalsaNia.Quatatia.Modules.Friends.Backend;
using GalsaNia.Quatatia.Modules.Friends.Visit;
using GalsaNia.Quatatia.Modules.Minigames;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Popularity;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Friends.Payment.Commands;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.Level;
using GalsaNia.Quatatia.Modules.Friends.Messages;
using GalsaNia.Quatatia.Modules.Friends.Points;
using GalsaNia.Quatatia.Modules.Friends.Scripts;
using UnityEngine;
using GalsaNia.Quatatia.Modules.Friends.Payment;


namespace GalsaNia.Quatatia.Modules.Friends.ManagerHelper {
	public class FriendVisitManager : IFriendVisitManager {
		public const string FRIEND_POINT_PRODUCT = "product_friend_point";
		private FriendsService _service;
		private GalsaNia.Core.Messages.IMessageBus _bus;
		private IFriendsManager _manager;
		private IInstanceManager _instanceManager;
		/// <summary>
		/// The one active visit, or null. VisitFriend replaces it, DisposeFriendVisit nulls it, and
		/// GetVisitingFriend hands it out as is.
		/// </summary>
		private FriendParkVisit _friendVisit;
		private IMinigameManager _minigames;
		private IPaymentManager _payment;
		private IPopularityManager _popularityManager;
		private IFactoryManager _factoryManager;
		/// <summary>
		/// The last star popup config, kept for ReloadMinigameFinishedNotification. It is null
		/// before any job is done and after the visit returns.
		/// </summary>
		private NotificationConfig _minigameFinishedNotificationConfig;
		public FriendVisitManager(FriendsService service, GalsaNia.Core.Messages.IMessageBus bus, IFriendsManager manager, IInstanceManager instanceManager, IMinigameManager minigames, IPaymentManager payment, IPopularityManager popularityManager, IFactoryManager factoryManager)
		{
			_service = service;
			_bus = bus;
			_manager = manager;
			_instanceManager = instanceManager;
			_minigames = minigames;
			_payment = payment;
			_popularityManager = popularityManager;
			_factoryManager = factoryManager;
		}

		public void VisitFriend(IFriend friend) {
            // Only accepted friends can be visited. Any other state shows a popup naming the
            // friend and leaves the current visit untouched.
            if (friend.State != FriendState.Accepted) {
                _bus.Publish<ShowPopupMessage>(new ShowTextMessage(
                    this,
                    Loca.Get("friend_not_accepted_text", "user", friend.Name),
                    Loca.Get("friend_not_accepted_title"),
                    "icon_friends"
                ));
				return;
			}
            // Callers that switch visits, such as OnVisitNextFriendClicked, call
            // DisposeFriendVisit first so the old visit's handlers are detached before this field
            // is replaced.
            _friendVisit = new FriendParkVisit(friend, _bus, _instanceManager, _minigames, _payment, _popularityManager, _factoryManager);
            // The handlers are attached before Execute so that any event Execute raises is already
            // handled.
            _friendVisit.OnReturn += OnFriendVisitReturn;
            _friendVisit.OnJobDone += OnFriendJobDone;
            _friendVisit.Execute();
		}

		public void Initialize() {
		}

		public void DeInitialize() {
			DisposeFriendVisit();
		}

        /// <summary>
        /// Detaches both handlers so a finished visit can no longer call back into this manager. It
        /// does nothing when no visit exists, so DeInitialize may call it at any time.
        /// </summary>
        private void DisposeFriendVisit() {
            if (_friendVisit != null) {
                _friendVisit.OnReturn -= OnFriendVisitReturn;
                _friendVisit.OnJobDone -= OnFriendJobDone;
                _friendVisit = null;
            }
        }
        
        public IFriendsUiSubject GetVisitingFriend() {
			return _friendVisit;
		}

		/// <summary>
		/// An entry can trigger both fetches, but only a positive Received count is counted. For
		/// example, entries (collected 2, received 0), (0, 3) and (1, 1) send five commands and
		/// give counter 2. An empty Points list shows no popup.
		/// </summary>
		public void FriendNewsReceived(GetFriendNewsResponse result) {
			int counter = 0;
			foreach (var pointsToFetch in result.Points) {
				if (pointsToFetch.Collected > 0) {
                    FetchCollectedPoints(pointsToFetch.InviteId, pointsToFetch.Collected);
                }
				if (pointsToFetch.Received > 0) {
                    FetchReceivedPoints(pointsToFetch.InviteId, pointsToFetch.Received);
					counter++;
				}
			}

			// Show notification how many friends helped.
			if (counter > 0) {
                _bus.Publish<ShowPopupMessage>(new ShowTextMessage(
                    this, 
                    Loca.Get("friends_helped_popup_content", "amount", counter.ToString()),
                    Loca.Get("friends_helped_popup_title"),
                    string.Empty
                ));
			}
		}
		
		private void FetchCollectedPoints(MongoId inviteId, int amount) {
			var cmd = new FetchCollectedPointsCommand(inviteId, amount);
			cmd.Execute();
		}
		
		private void FetchReceivedPoints(MongoId inviteId, int amount) {
			var cmd = new FetchReceivedPointsCommand(inviteId, amount);
			cmd.Execute();
		}

        /// <summary>
        /// Clearing the stored config here stops a later reload from showing a popup for a visit
        /// that has ended.
        /// </summary>
        private void OnFriendVisitReturn(IFriendsUiSubject subject) {
			DisposeFriendVisit();
            _minigameFinishedNotificationConfig = null;
        }
		
		/// <summary>
		/// Nothing happens unless the subject reports JobDone. If the jobs were paid for,
		/// CompleteFriendJobsRequest has already set PayedJobsDone and granted the reward, so only
		/// the popup is shown. The unpaid path sends FriendJobDoneCommand and fetches one collected
		/// point for the friend's invite first.
		/// </summary>
		private void OnFriendJobDone(IFriendsUiSubject subject) {
			if (subject.JobDone) {
				if (!subject.PayedJobsDone) {
					var cmd = new FriendJobDoneCommand(subject.Friend, subject.ActiveMinigame);
					cmd.Execute();
					
					FetchCollectedPoints((MongoId)subject.Friend.InviteId, 1);

					ShowStarReceivedPopup(subject);
				} else {
					ShowStarReceivedPopup(subject);
				}
			}
		}

        private void ShowStarReceivedPopup(IFriendsUiSubject subject) {
            // The next candidate is the first accepted friend whose relation does not report
            // HelpedFriend for that friend's own id. If one exists, the popup offers two buttons
            // (visit next, return). If none does, it offers a single return button with the
            // last-friend text. Both texts show the amount "1".
            var friend = _manager.Friends.FirstOrDefault(e => e.State == FriendState.Accepted && !e.Relation.HelpedFriend((MongoId)e.Id));
            NotificationConfig config;
            if (friend != null) {
                config = new NotificationConfig(
                    typeof(MinigameFinishedNotification), 
                    new NotificationButton[] {
                        new NotificationButton(
                            Loca.Get("alert_button_yes"),
                            OnVisitNextFriendClicked
                            ),
                        new NotificationButton(
                            Loca.Get("alert_button_return_to_own_park"),
                            OnReturnToParkClick
                            )
                    },
                    new StandardNotificationData {
                        Title = Loca.Get("popup_star_received_title"),
                        Content = Loca.Get("popup_star_received_content", "user", subject.Friend.Name, "amount", "1"),
                        Avatar = subject.Friend.Avatar,
                        AdditionalFlags = PopupFlag.ForeignPark
                    });
            } else {
                config = new NotificationConfig(
                    typeof(MinigameFinishedNotification), 
                    new NotificationButton[] {
                        new NotificationButton(
                            Loca.Get("alert_button_last_friend_return_to_own_park"),
                            OnReturnToParkClick
                        )
                    },
                    new StandardNotificationData {
                            Title = Loca.Get("popup_star_received_title"),
                        Content = Loca.Get("popup_star_received_content_last_friend", "user", subject.Friend.Name, "amount", "1"),
                        Avatar = subject.Friend.Avatar,
                        AdditionalFlags = PopupFlag.ForeignPark
                    });
            }
            
            // The config is stored before it is published so a reload shows exactly this popup.
            _minigameFinishedNotificationConfig = config;
            _bus.Publish(new ShowPopupMessage(this, config));
        }

        public void ReloadMinigameFinishedNotification() {
            if (_minigameFinishedNotificationConfig != null) {
                _bus.Publish(new ShowPopupMessage(this, _minigameFinishedNotificationConfig));
            }
        }
        
        /// <summary>
        /// The candidate is looked up again at click time with the same query as
        /// ShowStarReceivedPopup. The current minigame is cleaned up and the visit disposed before
        /// VisitFriend starts the next one. With no candidate left, the current visit goes back
        /// instead.
        /// </summary>
        private void OnVisitNextFriendClicked(INotification not) {
            var friend = _manager.Friends.FirstOrDefault(e => e.State == FriendState.Accepted && !e.Relation.HelpedFriend((MongoId)e.Id));
            if (friend != null) {
                _friendVisit.ActiveMinigame.Cleanup();
                DisposeFriendVisit();
                VisitFriend(friend);
            } else {
                _friendVisit.GoBack();
            }
        }
        
        /// <summary>
        /// This button can be clicked after the visit was already disposed, hence the null check.
        /// </summary>
        private void OnReturnToParkClick(INotification not) {
            if (_friendVisit != null) {
                _friendVisit.GoBack();
            }
        }
    }
}
