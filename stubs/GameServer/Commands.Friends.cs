// Stand-in for the game's server: the friends' commands of a batch and the player's backend notifications
// (news and the like, kept in the player's "notifications": {_id, Type, Params}; "fetched" once the player has
// seen one).
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Commands
    {
        partial void RegisterFriends()
        {
            _handlers["getNotifications"] = GetNotifications;
            _handlers["setNotificationFetched"] = SetNotificationFetched;
        }

        private JArray Notifications
        {
            get { return (JArray)_state.User["notifications"] ?? new JArray(); }
        }

        /// <summary>
        /// The notifications the player has not fetched yet, as the client reads them (a list).
        /// </summary>
        private JObject GetNotifications(JObject data)
        {
            var pending = Notifications.Where(n => n["fetched"] == null).Select(n => new JObject { { "_id", n["_id"] }, { "Type", n["Type"] }, { "Params", n["Params"] } });
            return new JObject { { "success", true }, { "data", new JArray(pending) } };
        }

        private JObject SetNotificationFetched(JObject data)
        {
            var notification = Notifications.FirstOrDefault(n => (string)n["_id"] == (string)data["notification_id"]);
            if (notification == null)
            {
                return Failed("no notification " + data["notification_id"]);
            }
            notification["fetched"] = _state.Clock();
            return Done();
        }
    }
}
