// Stand-in for the game's server: the friends' commands of a batch, the player's backend notifications
// (news and the like, kept in the player's "notifications": {_id, Type, Params}; "fetched" once the player has
// seen one) and what a simulation hands over to the player: the friend points to fetch (the player's entry of a
// relation: "collected_points" in the friend's park, "received_points" from the friend's help), the friends'
// gifts (friends.json "gifts": {_id, user_id of the sender, product_ids}; "received" once handed over) and the
// payments booked for the player (the user's "pending_payments", VOUserPayment; billing books none here).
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
            // the job a visit of the friend's park offers (its minigame), played or paid for
            _handlers["friendJobDone"] = d => FriendJobsDone(FriendRelations().Where(r => (string)r["_id"] == (string)d["invite_id"] && JobOpen(r)));
            _handlers["completeFriendJobs"] = d => FriendJobsDone(FriendRelations().Where(r => r["Friends"].Any(e => (string)e["user_id"] == (string)d["friend_id"]) && JobOpen(r)));
            _prices["completeFriendJobs"] = d => BuyOptionPrice("complete_friend_jobs");
            // every friend whose job is not done today, each paid for
            _handlers["completeAllFriendJobs"] = d => FriendJobsDone(FriendRelations().Where(r => !JobDoneToday(r)));
            _prices["completeAllFriendJobs"] = d => Times(BuyOptionPrice("complete_all_friend_jobs"), FriendRelations().Count(r => !JobDoneToday(r)));
            _handlers["fetchCollectedPoints"] = FetchCollectedPoints;
            _handlers["fetchReceivedPoints"] = FetchReceivedPoints;
            _handlers["fetchPayedPremium"] = FetchPayedPremium;
            _handlers["chooseFriendGift"] = ChooseFriendGift;
            _handlers["rerollFriendGifts"] = RerollFriendGifts;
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

        /// <summary>The visit of the friend's park has offered its job (Rpc.cs, the friend's park answered).</summary>
        private bool JobOpen(JObject relation)
        {
            return (bool?)MyEntry(relation)["job_open"] ?? false;
        }

        private JObject ExtendMaxFriendSlots()
        {
            _state.User["max_friends"] = (int)_state.User["max_friends"] + 1;
            return Paid();
        }

        /// <summary>
        /// The player has done friends' jobs (a visit's, or paid): each job brings a friend point and the friend
        /// help's xp (friend_help_xp_base, friend_help_xp_increase a level past the first), as the client counts.
        /// </summary>
        private JObject FriendJobsDone(IEnumerable<JObject> relations)
        {
            var done = relations.ToList();
            if (done.Count == 0)
            {
                return Failed("no friend job to do");
            }
            foreach (var relation in done)
            {
                MyEntry(relation).Remove("job_open");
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
            return TakePoints(data, "collected_points") ? Done() : Failed("no points collected with " + data["invite_id"]);
        }

        /// <summary>
        /// The player fetches the friend points of the friend's help in the player's park.
        /// </summary>
        private JObject FetchReceivedPoints(JObject data)
        {
            if (!TakePoints(data, "received_points"))
            {
                return Failed("no points received from " + data["invite_id"]);
            }
            _state.ChangeBalance("friend_point", (int)data["amount"]);
            return Done();
        }

        /// <summary>
        /// Takes the amount from the player's count of the points given (field) in the relation, if it holds them.
        /// </summary>
        private bool TakePoints(JObject data, string field)
        {
            var relation = FriendRelations().FirstOrDefault(r => (string)r["_id"] == (string)data["invite_id"]);
            int held = relation == null ? 0 : (int?)MyEntry(relation)[field] ?? 0;
            if (held < (int)data["amount"])
            {
                return false;
            }
            MyEntry(relation)[field] = held - (int)data["amount"];
            return true;
        }

        /// <summary>
        /// The friend points a simulation tells the player to fetch (PointsToFetch), by relation.
        /// </summary>
        private JArray PointsToFetch()
        {
            var points = FriendRelations().Select(r => new JObject
            {
                { "invite_id", r["_id"] },
                { "Received", (int?)MyEntry(r)["received_points"] ?? 0 },
                { "Collected", (int?)MyEntry(r)["collected_points"] ?? 0 }
            });
            return new JArray(points.Where(p => (int)p["Received"] > 0 || (int)p["Collected"] > 0));
        }

        private IEnumerable<JObject> PendingGifts()
        {
            return ((JArray)_state.Friends["gifts"] ?? new JArray()).OfType<JObject>().Where(g => g["received"] == null);
        }

        /// <summary>
        /// The names of the friends whose gifts this simulation hands over (asked before ReceivedGifts hands them).
        /// </summary>
        private JArray GiftsInfo()
        {
            return new JArray(PendingGifts().Select(g => UserName((string)g["user_id"])));
        }

        /// <summary>
        /// Hands the friends' gifts over once: each product goes into the warehouse, and the answer
        /// (VOFriendGiftList) names the warehouse entry it went into, as the client adds it there.
        /// </summary>
        private JArray ReceivedGifts()
        {
            var received = new JArray();
            foreach (var gift in PendingGifts().ToList())
            {
                var relation = _state.Friends["relations"].OfType<JObject>().First(r => r["Friends"].Any(e => (string)e["user_id"] == (string)gift["user_id"]));
                var productIds = gift["product_ids"].Select(p => (string)p).ToList();
                foreach (var productId in productIds)
                {
                    AddProduct(productId, 1, null);
                }
                received.Add(new JObject
                {
                    { "invite_id", relation["_id"] },
                    { "user_name", UserName((string)gift["user_id"]) },
                    { "product_ids", new JArray(productIds) },
                    { "user_product_ids", new JArray(productIds.Select(p => UserProduct(p)["_id"])) }
                });
                gift["received"] = _state.Clock();
            }
            return received;
        }

        private string UserName(string userId)
        {
            return (string)_state.Friends["users"].First(u => (string)u["_id"] == userId)["login"];
        }

        /// <summary>
        /// The payments booked for the player that the client has not fetched yet.
        /// </summary>
        private JArray PendingPayments()
        {
            return new JArray(((JArray)_state.User["pending_payments"] ?? new JArray()).Where(p => p["fetched"] == null));
        }

        /// <summary>
        /// The client fetches a payment booked for the player: its premium amount, as the client credits it.
        /// </summary>
        private JObject FetchPayedPremium(JObject data)
        {
            var payment = PendingPayments().FirstOrDefault(p => (string)p["_id"] == (string)data["payment_id"]);
            if (payment == null)
            {
                return Failed("no payment " + data["payment_id"]);
            }
            _state.User["pending_payments"].First(p => (string)p["_id"] == (string)data["payment_id"])["fetched"] = _state.Clock();
            _state.ChangeBalance("premium", (int)payment["Amount"]);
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

        /// <summary>
        /// A level up's friend gift selection gets new products, drawn as the client draws them (RerollFriendGiftsRequest).
        /// </summary>
        private JObject RerollFriendGifts(JObject data)
        {
            var pending = (JArray)_state.User["pending_friend_gifts"];
            var selection = pending == null ? null : pending.FirstOrDefault(g => (string)g["_id"] == (string)data["id"]);
            if (selection == null)
            {
                return Failed("no friend gift selection " + data["id"]);
            }
            selection["product_ids"] = RollFriendGifts((int)selection["Level"]);
            return Paid();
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
