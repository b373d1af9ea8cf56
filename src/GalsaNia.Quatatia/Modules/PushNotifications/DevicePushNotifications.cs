// Stand-in for the device's local notification service (the operating system's): it keeps what is
// scheduled and shows nothing.
using System;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.PushNotifications
{
    public class DevicePushNotifications : IDevicePushNotifications
    {
        public class Scheduled
        {
            public string Title;
            public string Message;
            public DateTime Time;
            public string Icon;
        }

        /// <summary>
        /// Maps each notification id to its latest scheduled content.
        /// </summary>
        private readonly Dictionary<int, Scheduled> _scheduled = new Dictionary<int, Scheduled>();

        /// <summary>
        /// Returns the live dictionary, not a copy.
        /// </summary>
        public IDictionary<int, Scheduled> ScheduledNotifications
        {
            get { return _scheduled; }
        }

        public void Schedule(int id, string title, string message, DateTime time, string icon)
        {
            // Indexer assignment replaces an earlier entry with the same id, where Add would
            // throw.
            _scheduled[id] = new Scheduled { Title = title, Message = message, Time = time, Icon = icon };
        }

        public void Cancel(int id)
        {
            // Remove on an unknown id just returns false, so cancelling something never scheduled
            // is harmless.
            _scheduled.Remove(id);
        }
    }
}
