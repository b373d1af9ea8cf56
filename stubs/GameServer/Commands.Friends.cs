// Stand-in for the game's server: the friends' commands of a batch and the player's backend notifications
// (news and the like, kept in the player's "notifications": {_id, Type, Params}; "fetched" once the player has
// seen one).
using System;
using System.Collections.Generic;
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
            _handlers["extendMaxFriendSlots"] = d => ExtendMaxFriendSlots();
            _prices["extendMaxFriendSlots"] = d => BuyOptionPrice("extend_max_friends");
            _handlers["friendJobDone"] = d => FriendJobsDone(FriendRelations().Where(r => (string)r["_id"] == (string)d["invite_id"]), 1);
            _handlers["completeFriendJobs"] = d => FriendJobsDone(FriendRelations().Where(r => r["Friends"].Any(e => (string)e["user_id"] == (string)d["friend_id"])), 1);
            _prices["completeFriendJobs"] = d => BuyOptionPrice("complete_friend_jobs");
            // every friend whose job is not done today, each paid for
            _handlers["completeAllFriendJobs"] = d => FriendJobsDone(FriendRelations(), int.MaxValue);
            _prices["completeAllFriendJobs"] = d => Times(BuyOptionPrice("complete_all_friend_jobs"), FriendRelations().Count(r => !JobDoneToday(r)));
            _handlers["fetchCollectedPoints"] = FetchCollectedPoints;
            _handlers["chooseFriendGift"] = ChooseFriendGift;
            _handlers["rerollFriendGifts"] = d => Paid();
            _prices["rerollFriendGifts"] = d => BuyOptionPrice("reroll_friend_gifts");
        }

        /// <summary>The player's relations with friends (both sides accepted).</summary>
        private IEnumerable<JObject> FriendRelations()
        {
            return _state.Friends["relations"].OfType<JObject>().Where(r => (r["Deleted"] == null || r["Deleted"].Type == JTokenType.Null)
                && r["Friends"].All(e => (int)e["State"] == 3));
        }

        private JObject MyEntry(JObject relation)
        {
            return relation["Friends"].OfType<JObject>().First(e => (string)e["user_id"] == _state.UserId);
        }

        private bool JobDoneToday(JObject relation)
        {
            var done = MyEntry(relation)["job_done_date"];
            return done != null && done.Type != JTokenType.Null && (long)done / 86400 == _state.Clock() / 86400;
        }

        private JObject ExtendMaxFriendSlots()
        {
            _state.User["max_friends"] = (int)_state.User["max_friends"] + 1;
            return Paid();
        }

        /// <summary>
        /// The player has done the friends' jobs of the day (visiting, or paid): each job brings a friend point and
        /// the friend help's xp (friend_help_xp_base, friend_help_xp_increase a level past the first).
        /// </summary>
        private JObject FriendJobsDone(IEnumerable<JObject> relations, int jobs)
        {
            var done = relations.Where(r => !JobDoneToday(r)).Take(jobs).ToList();
            if (done.Count == 0)
            {
                return Failed("no friend job to do");
            }
            foreach (var relation in done)
            {
                MyEntry(relation)["job_done_date"] = _state.Clock();
                MyEntry(relation)["collected_points"] = ((int?)MyEntry(relation)["collected_points"] ?? 0) + 1;
            }
            int xp = (int)Math.Floor(_state.Constant("friend_help_xp_base") + _state.Constant("friend_help_xp_increase") * ((int)_state.User["current_level"] - 1));
            _state.User["current_xp"] = (long)_state.User["current_xp"] + xp * done.Count;
            _state.ChangeBalance("friend_point", done.Count);
            return Paid();
        }

        /// <summary>
        /// The player fetches the points collected in a friend's park (noted there when the job was done).
        /// </summary>
        private JObject FetchCollectedPoints(JObject data)
        {
            var relation = FriendRelations().FirstOrDefault(r => (string)r["_id"] == (string)data["invite_id"]);
            int collected = relation == null ? 0 : (int?)MyEntry(relation)["collected_points"] ?? 0;
            if (collected < (int)data["amount"])
            {
                return Failed("no points collected with " + data["invite_id"]);
            }
            MyEntry(relation)["collected_points"] = collected - (int)data["amount"];
            return Done();
        }

        /// <summary>
        /// The player takes one product of a level up's friend gift selection into the warehouse.
        /// </summary>
        private JObject ChooseFriendGift(JObject data)
        {
            var pending = (JArray)_state.User["pending_friend_gifts"];
            var selection = pending == null ? null : pending.FirstOrDefault(g => (string)g["_id"] == (string)data["id"]);
            if (selection != null)
            {
                selection.Remove();
            }
            AddProduct((string)data["chosen_product"], 1, (string)data["user_product_id"]);
            return Done();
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
