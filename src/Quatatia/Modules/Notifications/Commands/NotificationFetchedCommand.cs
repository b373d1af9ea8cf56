/*
 * Command named "setNotificationFetched" that sends the notification id under notification_id and
 * the parameter dictionary, which may be null, under param. ExecuteCommand runs the optional
 * onFetched callback and does nothing when no callback was given.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Mongo;

namespace GalsaNia.Quatatia.Modules.Notifications.Commands
{
	public class NotificationFetchedCommand : AbstractCommand
	{
		private MongoId _notificationId;
		private NotificationFetchedHandler _onFetched;
		private Dictionary<string, object> _notificationParam;

        public NotificationFetchedCommand(MongoId notificationId, Dictionary<string, object> param, NotificationFetchedHandler onFetched = null)
		{
			_notificationId = notificationId;
			_notificationParam = param;
			_onFetched = onFetched;
		}

		public override string CommandName { get { return "setNotificationFetched"; } }

		protected override void AddTransferData (Dictionary<string, object> data)
		{
			// The MongoId object itself is added, not its string Value.
			data.Add ("notification_id", _notificationId);
			data.Add ("param", _notificationParam);
		}

		protected override void ExecuteCommand ()
		{
			if (_onFetched != null) {
				_onFetched();
			}
		}
	}
}
