/*
 * Polls the backend for notifications and turns new ones into popups. Simulation ticks and
 * level-ups each run GetNotificationsCommand, whose reply arrives as a
 * NotificationsReceivedMessage that is subscribed only once InitializeSelf runs. Each notification
 * with an unseen id is recorded and, if a handler is registered for its type, passed to that
 * handler; non-null popup configs are sorted by priority and published. Other services register
 * handlers through AddNotificationHandler, and Forget clears the known ids so the next reply is
 * handled afresh.
 */
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Notifications.Commands;
using GalsaNia.Quatatia.Modules.Notifications.DataTransfer;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.Messages;
using GalsaNia.Quatatia.Modules.Mongo;

namespace GalsaNia.Quatatia.Modules.Notifications
{
     using System.Collections.Generic;
    using Core.WebServices;


    public class BackendNotificationManager : InitializableService, IBackendNotificationManager
    {
	    private UserService _userService;

	    private List<MongoId> _knownIDs;

        private Dictionary<int, BackendNotificationHandler> _handlers;

        public BackendNotificationManager(IMessageBus messageBus, UserService userService)
            : base(messageBus)
        {
            // These subscriptions happen in the constructor, so refreshes can start before
            // initialization; replies published before InitializeSelf subscribes are not handled
            // by this class.
            messageBus.Subscribe<SimTickMessage>(OnSimulationTick);
            messageBus.Subscribe<LevelUp>(OnLevelUp);
            
            _userService = userService;
		    _knownIDs = new List<MongoId>();
        }

        public override int PriorityNum
        {
            get { return 7; }
        }

        public IEnumerable<MongoId> KnownIds
	    {
		    get { return _knownIDs; }
	    }

        public void RefreshNotifications()
        {
			var getNotificationsCommand = new GetNotificationsCommand();
			getNotificationsCommand.Execute();
        }

        /// <summary>
        /// Both shorter overloads pass nulls on to the three-argument version, which builds and
        /// runs a NotificationFetchedCommand.
        /// </summary>
        public void SetNotificationFetched(MongoId id)
        {
			SetNotificationFetched(id, null);
		}

        public void SetNotificationFetched(MongoId id, Dictionary<string, object> param)
	    {
			SetNotificationFetched(id, param, null);
		}

        public void Forget()
        {
		    _knownIDs.Clear();
        }

		public void SetNotificationFetched(MongoId id, Dictionary<string, object> param, NotificationFetchedHandler onFetched)
		{
			var fetchedCommand = new NotificationFetchedCommand(id, param, onFetched);
			fetchedCommand.Execute();
		}

        protected override void InitializeSelf()
        {
            InitNotificationHandler();

            AddSubscribtionForCleanup(_bus.Subscribe<NotificationsReceivedMessage>(OnNotificationsReceived));
            IsInitializedSelf = true;
        }

        protected override void DeInitializeSelf()
        {
        }

        private void OnSimulationTick(SimTickMessage message)
        {
            RefreshNotifications();
        }

        private void OnLevelUp(LevelUp levelUp)
        {
            RefreshNotifications();
        }

        private void OnNotificationsReceived (NotificationsReceivedMessage msg)
	    {
		    var messageList = new List<ShowPopupMessage>();
            foreach (var backendNotification in msg.Notifications)
            {
                // Contains uses MongoId.Equals, so ids match by string value. The id is recorded
                // before the handler check, so a notification with no handler, or whose handler
                // returns null, is not passed on again until Forget.
                var known = _knownIDs.Contains(backendNotification.Id);
                if (!known)
                {
                    _knownIDs.Add(backendNotification.Id);

                    if (_handlers != null && _handlers.Keys.Contains(backendNotification.Type))
                    {
                     // A handler may return null to show nothing through this path; NewsManager's
                     // news handler does this and publishes its own popup.
                     var popupConfig = _handlers[backendNotification.Type](backendNotification);
                        if (popupConfig != null)
                        {
                           messageList.Add(new ShowPopupMessage(this, popupConfig));
                        }
                    }

                }
            }

				// SortByPriority compares b to a, which orders by descending priority. List.Sort
				// is not stable, so popups with equal priority may change order.
				messageList.Sort(SortByPriority);
		
				 foreach (var current in messageList)
				 {
				 	_bus.Publish(current);
				 }
        }

		private int SortByPriority(ShowPopupMessage a, ShowPopupMessage b)
		{
			return b.Data.Priority.CompareTo(a.Data.Priority);
		}

		private void onError (GalsaNia.Core.WebServices.WebError error)
		{
		}

		private void InitNotificationHandler()
		{
            //adding notification handlers here
            // usage: AddNotificationHandler(int: notification typeid, BackendNotificationHandler: custom handler delegate);
		}
        public void AddNotificationHandler(int type, BackendNotificationHandler handler)
        {
            if (_handlers == null)
            {
                _handlers = new Dictionary<int, BackendNotificationHandler>();
            }
            // Indexer assignment replaces any handler already stored for that type, so only the
            // last registration for a type takes effect.
            _handlers[type] = handler;
        }
    }
}
