// Stand-in for the game's server: the batch commands of events (activation, event shop, rewards, event
// decorations, cashback), the login reward, the reward calendar and boosters. A reward is the list of actions
// of the stand-in's own templates, applied with the parameters the client sends ("action_params": the ids of
// what it created); a booster's cards are drawn from the player's stream of random numbers (GameState.Draw),
// which the client draws the same.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Commands
    {
        private static readonly string[] Rarities = { "common", "rare", "epic", "legendary" };

        partial void RegisterEvents()
        {
            _handlers["activateEvent"] = ActivateEvent;
            _handlers["deactivateEvent"] = DeactivateEvent;
            _handlers["buyEventShopItem"] = BuyEventShopItem;
            _prices["buyEventShopItem"] = d => EventShopItem(d)["price"];
            _handlers["chargeEventDeco"] = ChargeEventDeco;
            _prices["chargeEventDeco"] = d => ChargePrice(d);
            _handlers["collectEventDeco"] = CollectEventDeco;
            // an event reward is bought as a shop item of type Event (the shop's other items are the shop's)
            Func<JObject, JObject> buyItem;
            Func<JObject, JToken> buyItemPrice;
            _handlers.TryGetValue("buyItem", out buyItem);
            _prices.TryGetValue("buyItem", out buyItemPrice);
            _handlers["buyItem"] = d => IsEventReward(d) ? BuyEventReward(d) : buyItem == null ? Failed("not modelled by the stand-in") : buyItem(d);
            _prices["buyItem"] = d => IsEventReward(d) ? EventRewardPrice(d) : buyItemPrice == null ? null : buyItemPrice(d);

            _handlers["fetchLoginReward"] = FetchLoginReward;
            _handlers["updateLoginReward"] = d => Done();
            _handlers["collectCalendarReward"] = CollectCalendarReward;

            _handlers["buyBooster"] = d => AddBooster((string)d["template_id"], (string)d["booster_instance_id"], (int)_state.User["current_level"]);
            _prices["buyBooster"] = BoosterPrice;
            _handlers["claimFriendBooster"] = d => AddBooster("booster_friend", (string)d["booster_instance_id"], (int)_state.User["current_level"]);
            _prices["claimFriendBooster"] = d => new JObject { { "price", (int)_state.Constant("friend_booster_price") }, { "currency", "Friend_point" } };
            _handlers["openBooster"] = OpenBooster;
            _handlers["revealBoosterItem"] = RevealBoosterItem;
            _handlers["redeemBoosterItems"] = RedeemBoosterItems;
        }

        #region events

        private JArray UserList(string name)
        {
            if (!(_state.User[name] is JArray))
            {
                _state.User[name] = new JArray();
            }
            return (JArray)_state.User[name];
        }

        private JObject EventTemplate(string id)
        {
            var templates = _state.Template("events", "getEventTemplates");
            return templates == null ? null : templates.OfType<JObject>().FirstOrDefault(t => (string)t["_id"] == id);
        }

        private JObject UserEvent(string id)
        {
            return UserList("Events").OfType<JObject>().FirstOrDefault(e => (string)e["event_id"] == id);
        }

        /// <summary>
        /// An event begins for the player once its start date has come (until its end): a decoration event's
        /// rewards are in the event shop, bought none yet, and the event decorations wait to be charged; a cashback
        /// event counts the premium spent from now.
        /// </summary>
        private JObject ActivateEvent(JObject data)
        {
            string id = (string)data["event_id"];
            var template = EventTemplate(id);
            long now = _state.Clock();
            if (template == null || (long)template["start_date"] > now + 60 || (long)template["end_date"] <= now - 60)
            {
                return Failed("no event " + id + " running");
            }
            if (UserEvent(id) != null)
            {
                return Failed("event " + id + " is active already");
            }
            UserList("Events").Add(new JObject { { "event_id", id }, { "Active", true } });
            foreach (var reward in (template["rewards"] ?? new JArray()).OfType<JObject>())
            {
                UserList("event_shop").Add(new JObject { { "reward_id", reward["id"] }, { "buy_amount", 0 } });
            }
            foreach (var deco in List(Kinds["Decoration"]).OfType<JObject>().Where(d => EventInfo(d) != null && (string)EventInfo(d)["event_id"] == id))
            {
                deco.Remove("event_currency_drop_time");
            }
            if ((string)template["type"] == "CashbackEvent")
            {
                _state.User["Statistics"]["cashback_premium_count"] = 0;
            }
            return Done();
        }

        /// <summary>
        /// An event has ended: a cashback event pays back the part of the premium spent meanwhile that its highest
        /// threshold reached gives; an event past its remove date is gone with its rewards.
        /// </summary>
        private JObject DeactivateEvent(JObject data)
        {
            string id = (string)data["event_id"];
            var userEvent = UserEvent(id);
            var template = EventTemplate(id);
            if (userEvent == null || template == null || !(bool)userEvent["Active"] || (long)template["end_date"] > _state.Clock() + 60)
            {
                return Failed("event " + id + " is not ending");
            }
            userEvent["Active"] = false;
            if ((string)template["type"] == "CashbackEvent")
            {
                int spent = (int?)_state.User["Statistics"]["cashback_premium_count"] ?? 0;
                var threshold = template["thresholds"].Where(t => (int)t["thresholds"] <= spent).OrderBy(t => (int)t["thresholds"]).LastOrDefault();
                if (threshold != null)
                {
                    _state.ChangeBalance("premium", (int)Math.Ceiling(spent * (int)threshold["percent"] / 100f));
                }
            }
            if ((long)template["remove_date"] <= _state.Clock() + 60)
            {
                userEvent.Remove();
                foreach (var reward in (template["rewards"] ?? new JArray()).OfType<JObject>())
                {
                    UserList("event_shop").OfType<JObject>().Where(r => (string)r["reward_id"] == (string)reward["id"]).ToList().ForEach(r => r.Remove());
                }
            }
            return Done();
        }

        private JObject EventShopItem(JObject data)
        {
            var template = EventTemplate((string)data["template_id"]);
            var items = template == null ? null : template["event_shop_items"];
            var item = items == null ? null : items.OfType<JObject>().FirstOrDefault(i => (string)i["id"] == (string)data["id"]);
            if (item == null)
            {
                throw new ArgumentException("no event shop item " + data["id"]);
            }
            return item;
        }

        /// <summary>
        /// An offer of a running event's shop, paid in its price's currency, gives its rewards.
        /// </summary>
        private JObject BuyEventShopItem(JObject data)
        {
            var item = EventShopItem(data);
            var userEvent = UserEvent((string)data["template_id"]);
            if (userEvent == null || !(bool)userEvent["Active"])
            {
                return Failed("event " + data["template_id"] + " is not running");
            }
            GrantRewards(item["rewards"], data["action_params"]);
            return Paid();
        }

        private static bool IsEventReward(JObject data)
        {
            var type = data["shop_type"];
            return type != null && ((string)type == "Event" || (type.Type == JTokenType.Integer && (int)type == 0));
        }

        private JObject EventReward(string id)
        {
            var templates = _state.Template("events", "getEventTemplates") ?? new JArray();
            return templates.SelectMany(t => (t["rewards"] ?? new JArray()).OfType<JObject>()).FirstOrDefault(r => (string)r["id"] == id);
        }

        private JToken EventRewardPrice(JObject data)
        {
            var reward = EventReward((string)data["id"]);
            if (reward == null)
            {
                throw new ArgumentException("no event reward " + data["id"]);
            }
            return new JObject { { "price", (int)reward["price"] * (int)data["amount"] }, { "currency", "Event" } };
        }

        /// <summary>
        /// A reward of the event shop, bought for event currency up to its buy limit, gives its actions.
        /// </summary>
        private JObject BuyEventReward(JObject data)
        {
            string id = (string)data["id"];
            var reward = EventReward(id);
            var bought = UserList("event_shop").OfType<JObject>().FirstOrDefault(r => (string)r["reward_id"] == id);
            int amount = (int)data["amount"];
            if (reward == null || bought == null || (int)bought["buy_amount"] + amount > (int)reward["buy_limit"])
            {
                return Failed("event reward " + id + " is not to be bought");
            }
            bought["buy_amount"] = (int)bought["buy_amount"] + amount;
            GrantRewards(reward["actions"], data["action_params"]);
            return Paid();
        }

        private JToken EventInfo(JObject decoration)
        {
            var prototype = Prototype(Kinds["Decoration"], (string)decoration["decoration_id"]);
            return prototype == null ? null : prototype["event_info"];
        }

        private JObject EventDecoration(JObject data, out JToken info)
        {
            var deco = Find(Kinds["Decoration"], data);
            info = deco == null ? null : EventInfo(deco);
            if (info == null)
            {
                throw new ArgumentException("no event decoration " + data["instance_id"]);
            }
            return deco;
        }

        private JToken ChargePrice(JObject data)
        {
            JToken info;
            EventDecoration(data, out info);
            return new JObject { { "price", info["Price"] }, { "currency", info["Currency"] } };
        }

        /// <summary>
        /// An event decoration charged while its event runs drops its currency after its drop duration.
        /// </summary>
        private JObject ChargeEventDeco(JObject data)
        {
            JToken info;
            var deco = EventDecoration(data, out info);
            var userEvent = UserEvent((string)info["event_id"]);
            if (userEvent == null || !(bool)userEvent["Active"] || deco["event_currency_drop_time"] != null)
            {
                return Failed("decoration " + data["instance_id"] + " is not to be charged");
            }
            deco["event_currency_drop_time"] = _state.Clock() + (long)info["drop_duration"];
            return Paid();
        }

        /// <summary>
        /// The currency an event decoration dropped is the player's; while the event runs it drops again later.
        /// </summary>
        private JObject CollectEventDeco(JObject data)
        {
            JToken info;
            var deco = EventDecoration(data, out info);
            var dropTime = deco["event_currency_drop_time"];
            if (dropTime == null || (long)dropTime > _state.Clock() + 5)
            {
                return Failed("decoration " + data["instance_id"] + " has dropped nothing");
            }
            _state.ChangeBalance("event", (int)info["drop_amount"]);
            var userEvent = UserEvent((string)info["event_id"]);
            if (userEvent != null && (bool)userEvent["Active"])
            {
                deco["event_currency_drop_time"] = _state.Clock() + (long)info["drop_duration"];
            }
            else
            {
                deco.Remove("event_currency_drop_time");
            }
            return Done();
        }

        #endregion

        #region login reward and calendar

        /// <summary>
        /// The login rewards due are the player's, once.
        /// </summary>
        private JObject FetchLoginReward(JObject data)
        {
            var due = _state.User["login_reward"] == null ? null : _state.User["login_reward"]["ids"] as JArray;
            if (due == null || due.Count == 0)
            {
                return Failed("no login reward due");
            }
            var templates = _state.Template("user", "getLoginRewardTemplates")["Templates"];
            var rewards = new JArray(due.SelectMany(id => templates.First(t => (int)t["_id"] == (int)id)["rewards"]));
            var parameters = data["action_params"] as JObject;
            GrantRewards(rewards, parameters == null ? null : new JArray(rewards.Select((r, i) => parameters[i.ToString()])));
            _state.User["login_reward"]["ids"] = null;
            return Done();
        }

        /// <summary>
        /// The reward of the calendar's day (the player's login days this month; past the month's rewards its
        /// default reward), once a day.
        /// </summary>
        private JObject CollectCalendarReward(JObject data)
        {
            var calendar = _state.User["calendar"];
            if (calendar == null || !(bool)calendar["reward_collectible"])
            {
                return Failed("no calendar reward to collect");
            }
            var month = _state.Template("user", "getCalendarRewardTemplates")["Templates"].First(t => (int)t["_id"] == (int)calendar["Month"]);
            int day = (int)calendar["login_days"];
            var rewards = (JArray)month["rewards"];
            GrantRewards(new JArray(rewards.Count < day ? month["default_reward"] : rewards[day - 1]), new JArray(data["action_params"]));
            calendar["reward_collectible"] = false;
            return Done();
        }

        /// <summary>
        /// The first simulation of a day after the calendar's last advance ("advanced") counts a login day: the
        /// next day of the month's template (the first of a new month), its reward to collect. Whether it advanced.
        /// </summary>
        private bool AdvanceCalendar(long now)
        {
            var calendar = _state.User["calendar"];
            int month = DateTimeOffset.FromUnixTimeSeconds(now).Month;
            if (calendar == null || (long?)calendar["advanced"] / 86400 >= now / 86400
                || !_state.Template("user", "getCalendarRewardTemplates")["Templates"].Any(t => (int)t["_id"] == month))
            {
                return false;
            }
            calendar["login_days"] = (int)calendar["Month"] == month ? (int)calendar["login_days"] + 1 : 1;
            calendar["Month"] = month;
            calendar["reward_collectible"] = true;
            calendar["advanced"] = now;
            return true;
        }

        #endregion

        #region boosters

        private JObject BoosterTemplate(string id)
        {
            var templates = _state.Template("booster", "getBoosterTemplates");
            return templates == null ? null : templates.OfType<JObject>().FirstOrDefault(t => (string)t["_id"] == id);
        }

        private JObject Booster(string id)
        {
            return UserList("Boosters").OfType<JObject>().FirstOrDefault(b => (string)b["_id"] == id);
        }

        /// <summary>
        /// A booster costs its base price in premium, or its base price per player level in default currency.
        /// </summary>
        private JToken BoosterPrice(JObject data)
        {
            var template = BoosterTemplate((string)data["template_id"]);
            var price = template == null ? null : template["base_price"];
            if (price == null)
            {
                throw new ArgumentException("booster " + data["template_id"] + " is not for sale");
            }
            bool premium = (string)price["currency"] == "Premium";
            return new JObject { { "price", (int)price["price"] * (premium ? 1 : (int)_state.User["current_level"]) }, { "currency", premium ? "Premium" : "Default" } };
        }

        private JObject AddBooster(string templateId, string id, int level)
        {
            if (BoosterTemplate(templateId) == null || id == null || Booster(id) != null)
            {
                return Failed("no booster " + templateId + " to add as " + id);
            }
            UserList("Boosters").Add(new JObject { { "_id", id }, { "template_id", templateId }, { "level", level }, { "Opened", false } });
            return Paid();
        }

        /// <summary>
        /// The player opens a booster: its 8 cards are drawn as the client draws them, from the products in the
        /// booster up to the player's level at buying and the booster_level_range, each of a rarity drawn by
        /// the chances (a fixed amount of cards at least of a rarity; a rarity without products falls to the
        /// one below), a boosted product at even odds.
        /// </summary>
        private JObject OpenBooster(JObject data)
        {
            var booster = Booster((string)data["booster_instance_id"]);
            var ids = data["booster_item_ids"] as JArray;
            if (booster == null || (bool)booster["Opened"] || ids == null || ids.Count != 8)
            {
                return Failed("booster " + data["booster_instance_id"] + " is not to be opened");
            }
            var template = BoosterTemplate((string)booster["template_id"]);
            var products = _state.Template("products", "getProducts")["Templates"].OfType<JObject>().ToList();
            int maxLevel = (int)booster["level"] + (int)_state.Constant("booster_level_range");
            var possible = products.Where(p => p["in_booster"] != null && p["in_booster"].Any(b => (string)b == (string)template["_id"]) && (int)p["min_level"] <= maxLevel).ToList();
            var rarities = template["Rarities"].OfType<JObject>().ToList();
            var boosted = (template["Boosted"] ?? new JArray()).Select(b => products.First(p => (string)p["_id"] == (string)b["item_id"])).ToList();
            var fixedAmounts = new int[Rarities.Length];

            var items = new JArray();
            foreach (var id in ids)
            {
                var minRarity = rarities.FirstOrDefault(r => (int)r["fixed_amount"] > fixedAmounts[Rarity(r["Rarity"])]);
                if (minRarity != null)
                {
                    fixedAmounts[Rarity(minRarity["Rarity"])]++;
                }
                int rarity = DrawRarity(rarities, minRarity == null ? -1 : Rarity(minRarity["Rarity"]));

                JObject chosen = null;
                var boostedOfRarity = boosted.Where(p => Rarity(p["rarity"]) == rarity).ToList();
                if (boostedOfRarity.Count > 0 && _state.Draw(2) == 0)
                {
                    chosen = boostedOfRarity[_state.Draw(boostedOfRarity.Count)];
                }
                if (chosen == null)
                {
                    var ofRarity = possible.Where(p => Rarity(p["rarity"]) == rarity).ToList();
                    while (ofRarity.Count == 0 && rarity > 0)
                    {
                        rarity--;
                        ofRarity = possible.Where(p => Rarity(p["rarity"]) == rarity).ToList();
                    }
                    chosen = ofRarity[_state.Draw(ofRarity.Count)];
                }
                items.Add(new JObject { { "_id", id }, { "product_id", chosen["_id"] }, { "Opened", false } });
            }
            booster["Opened"] = true;
            booster["Items"] = items;
            return Done();
        }

        private static int Rarity(JToken rarity)
        {
            return rarity.Type == JTokenType.Integer ? (int)rarity : Array.IndexOf(Rarities, (string)rarity);
        }

        private int DrawRarity(List<JObject> rarities, int minRarity)
        {
            int random = _state.Draw(100);
            float chance = 0;
            foreach (var rarity in rarities.OrderBy(r => Rarity(r["Rarity"])))
            {
                if (minRarity <= Rarity(rarity["Rarity"]) && random <= (float)rarity["Chance"] + chance)
                {
                    return Rarity(rarity["Rarity"]);
                }
                chance += (float)rarity["Chance"];
            }
            return 0;
        }

        /// <summary>
        /// A card of an opened booster is turned; past the free ones a booster key is used up, and no longer counts as
        /// bought (its buy count lowered as the client lowers it, never below 0: keys may have been sold).
        /// </summary>
        private JObject RevealBoosterItem(JObject data)
        {
            var booster = Booster((string)data["booster_id"]);
            var item = booster == null || booster["Items"] == null ? null : booster["Items"].FirstOrDefault(i => (string)i["_id"] == (string)data["item_id"]);
            if (item == null || (bool)item["Opened"])
            {
                return Failed("no card " + data["item_id"] + " to reveal");
            }
            if ((bool)data["used_key"])
            {
                var key = Warehouse.OfType<JObject>().FirstOrDefault(p => (string)p["product_id"] == "product_booster_key");
                if (key == null || (int)key["count"] < 1)
                {
                    return Failed("no booster key");
                }
                AddProduct("product_booster_key", -1, null);
                key["buy_count"] = Math.Max(((int?)key["buy_count"] ?? 0) - 1, 0);
            }
            item["Opened"] = true;
            return Done();
        }

        /// <summary>
        /// The revealed cards' products go to the warehouse (as the user products the client names), and the
        /// booster is done with.
        /// </summary>
        private JObject RedeemBoosterItems(JObject data)
        {
            var booster = Booster((string)data["booster_id"]);
            if (booster == null || booster["Items"] == null)
            {
                return Failed("no opened booster " + data["booster_id"]);
            }
            var userProductIds = data["user_product_ids"] as JArray ?? new JArray();
            int index = 0;
            foreach (var item in booster["Items"].Where(i => (bool)i["Opened"]))
            {
                AddProduct((string)item["product_id"], 1, index < userProductIds.Count ? (string)userProductIds[index] : null);
                index++;
            }
            booster.Remove();
            return Done();
        }

        #endregion

        #region rewards

        /// <summary>
        /// Applies a reward's actions, each with its parameters from the client (the ids of what it created).
        /// </summary>
        private void GrantRewards(JToken actions, JToken parameters)
        {
            int index = 0;
            foreach (JObject action in actions ?? new JArray())
            {
                var actionParams = parameters is JArray list && index < list.Count ? list[index] as JObject : null;
                index++;
                switch ((string)action["type"])
                {
                    case "GrantBalanceAction":
                        var currency = action["currency"];
                        _state.ChangeBalance((currency != null && currency.Type == JTokenType.Integer ? Enum.GetName(typeof(Currencies), (int)currency) : (string)currency ?? "default").ToLowerInvariant(), (int)action["amount"]);
                        break;
                    case "AddProductAction":
                        AddProduct((string)action["product_id"], (int?)action["amount"] ?? 1, actionParams == null ? null : (string)actionParams["user_product_id"]);
                        break;
                    case "GrantXpAction":
                        _state.User["current_xp"] = (long)_state.User["current_xp"] + (long)action["amount"];
                        break;
                    case "AddBoosterAction":
                        foreach (var id in actionParams == null ? new JArray() : actionParams["booster_ids"] ?? new JArray())
                        {
                            AddBooster((string)action["booster_id"], (string)id, (int?)actionParams["booster_level"] ?? (int)_state.User["current_level"]);
                        }
                        break;
                }
            }
        }

        #endregion
    }
}
