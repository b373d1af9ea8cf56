// Stand-in for the game's server: executeBatch. Each entry of a batch is a command the client has already
// run locally ({"command_name": ..., "client_time": ..., and the command's data}, or a multi-instance entry
// {"action": ..., "instances": [...]}); it is applied to the player's state and answered, in the same order,
// with {"action", "success", "created_object_id"?, "data"?}. A payment request (one carrying "price_payed")
// pays the price the stand-in's own templates give its command (_prices), each part in its own currency, and
// is answered as the client reads a payment (PaymentResponse); other commands the stand-in does not model are
// answered as not done (success false) and change nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Commands
    {
        // the park's kinds of objects: list in the park, prototype id member, list in the prototypes
        private static readonly Dictionary<string, string[]> Kinds = new Dictionary<string, string[]>
        {
            { "Building", new[] { "buildings", "building_id", "Buildings" } },
            { "Enclosure", new[] { "enclosures", "enclosure_id", "Enclosures" } },
            { "Decoration", new[] { "decoration", "decoration_id", "Decorations" } },
            { "Ground", new[] { "grounds", "ground_id", "Grounds" } },
            { "Animal", new[] { "animals", "animal_id", "Animals" } },
            { "EnclosureObject", new[] { "enclosure_objects", "enclosure_object_id", "enclosure_objects" } },
            { "EnclosureDeco", new[] { "enclosure_decos", "enclosure_deco_id", "enclosure_decos" } }
        };

        private readonly GameState _state;
        private readonly Dictionary<string, Func<JObject, JObject>> _handlers = new Dictionary<string, Func<JObject, JObject>>();
        // What a paid command (a payment request: it carries "price_payed") costs, by command name, from the
        // stand-in's own templates for the thing the command names: a price as the templates write it
        // ({"price", "currency"}, a shop price {"type": "Balance" | "Product" | "Composite", ...}, or a list of
        // prices for a composite one), for the whole command (Times(price, count) for an amount bought); null
        // where the templates do not tell. Each area registers the prices of its commands in its
        // Commands.<Area>.cs, beside their handlers:
        //     _prices["buyBooster"] = d => Times(BoosterTemplate((string)d["booster_id"])["price"], 1);
        // A payment request of a command with no price here is refused (Apply).
        private readonly Dictionary<string, Func<JObject, JToken>> _prices = new Dictionary<string, Func<JObject, JToken>>();

        public Commands(GameState state)
        {
            _state = state;
            foreach (var kind in Kinds)
            {
                var k = kind.Value;
                _handlers["create" + kind.Key] = d => Create(k, d);
                _handlers["update" + kind.Key] = d => Update(k, d);
                _handlers["remove" + kind.Key] = d => Remove(k, d);
            }
            _handlers["collectAnimalFromEnclosure"] = d => Remove(Kinds["Animal"], d);
            _handlers["updateParkSimulation"] = UpdateParkSimulation;
            _handlers["collectTicketOffice"] = CollectTicketOffice;
            _handlers["collectMoneyFromStore"] = CollectMoneyFromStore;
            _handlers["sellItem"] = SellItem;
            _handlers["grantXp"] = GrantXp;
            _handlers["levelUp"] = LevelUp;
            _handlers["saveSettings"] = SaveSettings;
            _handlers["setTipRead"] = d => Remember("known_tips", (string)d["id"]);
            _handlers["dialogueFinished"] = d => Remember("dialogues_finished", (string)d["dialogue_id"]);
            _handlers["setTriggerExecuted"] = d => Remember("executed_triggers", (string)d["trigger_id"]);
            _handlers["collectWaste"] = CollectWaste;
            _handlers["setLoginPassword"] = SetLogin;
            // the commands of each area of the game, in Commands.<Area>.cs
            RegisterBuilding();
            RegisterShop();
            RegisterAnimals();
            RegisterEmployees();
            RegisterTasks();
            RegisterEvents();
            RegisterFriends();
            RegisterProfile();
        }

        partial void RegisterBuilding();
        partial void RegisterShop();
        partial void RegisterAnimals();
        partial void RegisterEmployees();
        partial void RegisterTasks();
        partial void RegisterEvents();
        partial void RegisterFriends();
        partial void RegisterProfile();

        public JToken ExecuteBatch(JArray batch, string batchId)
        {
            var results = new JArray();
            foreach (JObject entry in batch)
            {
                var action = (string)entry["action"];
                var instances = entry["instances"] as JArray;
                if (action != null && instances != null)
                {
                    bool success = true;
                    foreach (JObject instance in instances)
                    {
                        success &= (bool)Apply(action, instance)["success"];
                    }
                    results.Add(new JObject { { "action", action }, { "success", success } });
                }
                else
                {
                    results.Add(Apply((string)entry["command_name"], entry));
                }
            }
            return new JObject { { "batch", results }, { "batch_id", batchId } };
        }

        private JObject Apply(string name, JObject data)
        {
            Func<JObject, JObject> handler;
            JObject result;
            if (name == null || !_handlers.TryGetValue(name, out handler) || (data["price_payed"] != null && !_prices.ContainsKey(name)))
            {
                // a command the stand-in does not model (or whose price it cannot tell) is refused, never done
                handler = d => Failed("not modelled by the stand-in: " + name);
            }
            try
            {
                result = data["price_payed"] != null ? Purchase(name, data, handler) : handler(data);
            }
            catch (Exception e) when (e is InvalidCastException || e is NullReferenceException || e is ArgumentException || e is FormatException)
            {
                result = Failed("bad data: " + e.Message.Replace("exception", "error"));
            }
            result.AddFirst(new JProperty("action", name));
            return result;
        }

        private static JObject Done(JObject data = null, string createdId = null)
        {
            var result = new JObject { { "success", true } };
            if (createdId != null)
            {
                result["created_object_id"] = createdId;
            }
            if (data != null)
            {
                result["data"] = data;
            }
            return result;
        }

        /// <summary>
        /// The answer of a paid command (PaymentResponse): paid.
        /// </summary>
        private static JObject Paid()
        {
            return Done(new JObject { { "Result", "Success" }, { "error_reason", "None" } });
        }

        /// <summary>
        /// The price of a buy option of Payment.getBuyOptions ({"type", "price", "currency"}); null for an unknown one.
        /// </summary>
        private JToken BuyOptionPrice(string option)
        {
            var options = _state.Template("Payment", "getBuyOptions") as JArray;
            var found = options == null ? null : options.FirstOrDefault(o => (string)o["_id"] == option);
            return found == null ? null : found["price"];
        }

        private static JObject Failed(string reason)
        {
            return new JObject { { "success", false }, { "data", new JObject { { "error", reason } } } };
        }

        /// <summary>
        /// A price of the templates as the list of its parts, each {"price", "currency"} (a balance, the currency
        /// in lower case) or {"product_id", "amount"} (products of the warehouse), times the count given; null for
        /// none, or for a part whose currency or product is not given.
        /// </summary>
        private static JArray Times(JToken price, int count)
        {
            var parts = new JArray();
            var prices = price is JObject && price["prices"] != null ? price["prices"] : price;
            foreach (var part in prices is JArray ? prices.Children().ToArray() : new[] { prices })
            {
                if (part is JObject && part["product_id"] != null)
                {
                    parts.Add(new JObject { { "product_id", part["product_id"] }, { "amount", (int)part["amount"] * count } });
                }
                else if (part is JObject && part["price"] != null && part["currency"] != null)
                {
                    parts.Add(new JObject { { "price", (int)part["price"] * count }, { "currency", ((string)part["currency"]).ToLowerInvariant() } });
                }
                else
                {
                    return null;
                }
            }
            return parts.Count > 0 ? parts : null;
        }

        /// <summary>
        /// Pays what the command costs (_prices), every part or none, if the balances and the warehouse hold it;
        /// a price the templates do not tell (null) charges nothing.
        /// </summary>
        private bool Pay(string name, JObject data)
        {
            Func<JObject, JToken> price;
            var parts = _prices.TryGetValue(name ?? string.Empty, out price) ? Times(price(data), 1) : null;
            if (parts == null)
            {
                return true;
            }
            foreach (var part in parts)
            {
                bool product = part["product_id"] != null;
                int held = product ? ProductCount((string)part["product_id"]) : _state.Balance((string)part["currency"]);
                if (held < (int)(product ? part["amount"] : part["price"]))
                {
                    return false;
                }
            }
            foreach (var part in parts)
            {
                if (part["product_id"] != null)
                {
                    AddProduct((string)part["product_id"], -(int)part["amount"], null);
                }
                else
                {
                    _state.ChangeBalance((string)part["currency"], -(int)part["price"]);
                }
            }
            return true;
        }

        /// <summary>
        /// The answer of a payment request (PaymentResponse): refused for the balance, or paid and the command
        /// done (its own answer, marked paid); a command its handler refuses is not paid.
        /// </summary>
        private JObject Purchase(string name, JObject data, Func<JObject, JObject> handler)
        {
            // a command refused keeps nothing of its payment
            var before = new[] { "Balance", "Warehouse", "Statistics" }.Where(k => _state.User[k] != null).ToDictionary(k => k, k => _state.User[k].DeepClone());
            if (!Pay(name, data))
            {
                return Done(new JObject { { "Result", "Failure" }, { "error_reason", "Balance" } });
            }
            var result = handler(data);
            if (!(bool)result["success"])
            {
                foreach (var part in before)
                {
                    _state.User[part.Key] = part.Value;
                }
            }
            else
            {
                var answer = result["data"] as JObject ?? new JObject();
                answer["Result"] = "Success";
                answer["error_reason"] = "None";
                result["data"] = answer;
            }
            return result;
        }

        #region park objects

        private JArray List(string[] kind)
        {
            if (_state.Park[kind[0]] == null)
            {
                _state.Park[kind[0]] = new JArray();
            }
            return (JArray)_state.Park[kind[0]];
        }

        private JObject Prototype(string[] kind, string prototypeId)
        {
            var prototypes = _state.Template("park", "getGamePrototypes");
            var list = prototypes == null ? null : prototypes[kind[2]] as JArray;
            return list == null ? null : list.OfType<JObject>().FirstOrDefault(p => (string)p["_id"] == prototypeId);
        }

        private JObject Find(string[] kind, JObject data)
        {
            string id = (string)data["instance_id"];
            return List(kind).OfType<JObject>().FirstOrDefault(o => (string)o["_id"] == id);
        }

        /// <summary>
        /// Places a new object of a prototype: built from the warehouse's product (user_product_id), else a
        /// prototype with a price ({"price", "currency"}) is paid from the balance; one with a construction time is
        /// under construction until then; an enclosure object keeps the enclosure it is placed in.
        /// </summary>
        private JObject Create(string[] kind, JObject data)
        {
            string prototypeId = (string)data["prototype_id"];
            var prototype = Prototype(kind, prototypeId);
            if (prototype == null)
            {
                return Failed("unknown prototype " + prototypeId);
            }
            var price = prototype["price"];
            if (data["user_product_id"] != null)
            {
                if (!TakeProduct(prototypeId, (string)data["user_product_id"]))
                {
                    return Failed("no " + prototypeId + " in the warehouse");
                }
            }
            else if (price != null)
            {
                int amount = (int)price["price"];
                string currency = ((string)price["currency"] ?? "default").ToLowerInvariant();
                if (_state.Balance(currency) < amount)
                {
                    return Failed("balance too low");
                }
                _state.ChangeBalance(currency, -amount);
            }

            string id = (string)data["forced_id"] ?? _state.NewId();
            if (List(kind).Any(o => (string)o["_id"] == id))
            {
                return Failed("id " + id + " is taken");
            }
            var created = new JObject
            {
                { "_id", id },
                { kind[1], prototypeId },
                { "cell_x", data["cell_x"] },
                { "cell_y", data["cell_y"] },
                { "cell_z", data["cell_z"] ?? 0 },
                { "rotation", data["rotation"] ?? 0 },
                { "scale", data["scale"] ?? 1 }
            };
            if (data["enclosure_instance_id"] != null)
            {
                created["enclosure_instance_id"] = data["enclosure_instance_id"];
            }
            if (prototype["construction_time"] != null)
            {
                created["completion_time"] = CommandTime(data) + (long)prototype["construction_time"];
            }
            if ((string)prototype["building_type"] == "ticket_office")
            {
                created["ticket_office_info"] = new JObject { { "money", 0 }, { "max_money", prototype["max_money"] ?? 0 } };
            }
            List(kind).Add(created);
            return Done(null, id);
        }

        private JObject Update(string[] kind, JObject data)
        {
            var found = Find(kind, data);
            if (found == null)
            {
                return Failed("no object " + data["instance_id"]);
            }
            // the contents turn with the enclosure by the same change, as EnclosureContainerModule turns them
            float turn = data["rotation"] == null ? 0f : (float)data["rotation"] - (float)(found["rotation"] ?? 0);
            foreach (var key in new[] { "cell_x", "cell_y", "rotation", "scale" })
            {
                if (data[key] != null)
                {
                    found[key] = data[key];
                }
            }
            // an enclosure's update (UpdateEnclosureCommand) sends the cells of what stands in it, kind by kind, in
            // the order the client holds them in it: the order of the park's lists as loaded, each one placed or
            // bred since added at the end, as this stand-in adds it to its list
            foreach (var contents in new[] { new[] { "animal_positions", "Animal" }, new[] { "enclosure_object_positions", "EnclosureObject" }, new[] { "enclosure_deco_positions", "EnclosureDeco" } })
            {
                var cells = data[contents[0]] as JArray;
                if (cells == null)
                {
                    continue;
                }
                var held = List(Kinds[contents[1]]).OfType<JObject>().Where(o => (string)o["enclosure_instance_id"] == (string)found["_id"]).ToList();
                for (int i = 0; i < Math.Min(cells.Count, held.Count); i++)
                {
                    held[i]["cell_x"] = cells[i]["X"];
                    held[i]["cell_y"] = cells[i]["Y"];
                    held[i]["rotation"] = (((float)(held[i]["rotation"] ?? 0) + turn) % 360f + 360f) % 360f;
                }
            }
            return Done();
        }

        /// <summary>
        /// Takes an object out of the park and puts its product back in the warehouse.
        /// </summary>
        private JObject Remove(string[] kind, JObject data)
        {
            var found = Find(kind, data);
            if (found == null)
            {
                return Failed("no object " + data["instance_id"]);
            }
            found.Remove();

            string prototypeId = (string)found[kind[1]];
            var prototype = Prototype(kind, prototypeId);
            string productId = (string)(prototype == null ? null : prototype["product_id"]) ?? prototypeId;
            AddProduct(productId, 1, (string)data["user_product_id"], false);
            return Done();
        }

        #endregion

        #region warehouse and money

        private JArray Warehouse
        {
            get { return (JArray)_state.User["Warehouse"]; }
        }

        private int ProductCount(string productId)
        {
            var product = Warehouse.OfType<JObject>().FirstOrDefault(p => (string)p["product_id"] == productId);
            return product == null ? 0 : (int)product["count"];
        }

        /// <summary>
        /// Puts products into the warehouse, or takes them out (a negative count), as the client's WarehouseManager:
        /// those put in count towards their placement XP (xp_count) but those back from the park (xp false); taking
        /// some out lowers xp_count to the count left.
        /// </summary>
        private void AddProduct(string productId, int count, string userProductId, bool xp = true)
        {
            var product = Warehouse.OfType<JObject>().FirstOrDefault(p => (string)p["product_id"] == productId);
            if (product == null)
            {
                product = new JObject { { "_id", userProductId ?? _state.NewId() }, { "product_id", productId }, { "count", 0 } };
                Warehouse.Add(product);
            }
            product["count"] = (int)product["count"] + count;
            product["last_updated"] = _state.Clock();
            if (count < 0 || (xp && count > 0))
            {
                int xpCount = (int?)product["xp_count"] ?? 0;
                product["xp_count"] = count < 0 ? Math.Min(xpCount, (int)product["count"]) : xpCount + count;
            }
        }

        /// <summary>
        /// Sells products of the warehouse for their "sell_price" ({"price", "currency"}) in products.getProducts.
        /// </summary>
        private JObject SellItem(JObject data)
        {
            string productId = (string)data["id"];
            int amount = (int)data["amount"];
            var product = Warehouse.OfType<JObject>().FirstOrDefault(p => (string)p["product_id"] == productId);
            if (product == null || (int)product["count"] < amount)
            {
                return Failed("not enough " + productId);
            }
            var products = _state.Template("products", "getProducts");
            var template = products == null ? null : products.SelectTokens("$..[?(@._id == '" + productId + "')]").FirstOrDefault();
            var sellPrice = template == null ? null : template["sell_price"];
            int earned = sellPrice == null ? 0 : (int)sellPrice["price"] * amount;
            string currency = sellPrice == null ? "default" : ((string)sellPrice["currency"] ?? "default").ToLowerInvariant();

            AddProduct(productId, -amount, null);
            product["buy_count"] = Math.Max(((int?)product["buy_count"] ?? 0) - amount, 0);
            _state.ChangeBalance(currency, earned);
            return Done(new JObject { { "earned", earned } });
        }

        private JObject CollectTicketOffice(JObject data)
        {
            var office = List(Kinds["Building"]).OfType<JObject>().FirstOrDefault(b => b["ticket_office_info"] != null);
            if (office == null)
            {
                return Failed("no ticket office");
            }
            var info = office["ticket_office_info"];
            int collected = Math.Min((int)data["collected_money"], (int)Math.Floor((double)info["money"]));
            info["money"] = (double)info["money"] - collected;
            _state.ChangeBalance("default", collected);
            return Done(new JObject { { "collected_money", collected } });
        }

        private JObject CollectMoneyFromStore(JObject data)
        {
            var store = List(Kinds["Building"]).OfType<JObject>().FirstOrDefault(b => (string)b["_id"] == (string)data["building_instance_id"]);
            if (store == null || store["store_info"] == null)
            {
                return Failed("no store " + data["building_instance_id"]);
            }
            // the store's money as counted here (PerformPurchase, SellToStoresWhileAway), as the ticket office's
            var info = store["store_info"];
            int collected = Math.Min((int)data["money"], (int)Math.Floor((double?)info["Money"] ?? 0));
            info["Money"] = ((double?)info["Money"] ?? 0) - collected;
            _state.ChangeBalance("default", collected);
            return Done(new JObject { { "collected_money", collected } });
        }

        #endregion

        #region simulation and user

        /// <summary>
        /// The park has been simulated by the client up to new_sim_update: the ticket office takes
        /// office_money_per_second_per_visitor for every visitor and second (up to its max_money), the stores
        /// take the purchases of an absence (SellToStoresWhileAway), the waste the client spawned is pending, and the answer tells whether a new day has begun and whether the
        /// reward calendar advanced.
        /// </summary>
        private JObject UpdateParkSimulation(JObject data)
        {
            long previous = (long)_state.Park["last_sim_update"];
            long next = (long)data["new_sim_update"];
            if (next > _state.Clock() + 60 || next < previous)
            {
                return Failed("simulation time " + next + " is not between " + previous + " and now");
            }
            long seconds = Math.Min(Math.Min(next - previous, (long)data["absent_seconds"]), 24 * 60 * 60);
            int visitors = (int)data["visitors"];

            float money = visitors * seconds * _state.Constant("office_money_per_second_per_visitor");
            foreach (var office in List(Kinds["Building"]).Where(b => b["ticket_office_info"] != null))
            {
                var info = office["ticket_office_info"];
                double max = (double?)info["max_money"] ?? 0;
                double total = (double)info["money"] + money;
                info["money"] = max > 0 ? Math.Min(total, max) : total;
            }
            _state.Park["pending_waste"] = ((float?)_state.Park["pending_waste"] ?? 0) + ((float?)data["spawned_waste"] ?? 0);
            DistributeWasteToBins(data);
            SellToStoresWhileAway(seconds, visitors, (long)data["absent_seconds"]);
            _state.Park["last_sim_update"] = next;
            _state.Park["last_sim_tick"] = 0;

            JObject answer = new JObject
            {
                { "day_changed", previous / 86400 != next / 86400 },
                { "calendar_advanced", false },
                { "gifts_info", GiftsInfo() },
                { "pending_payments", PendingPayments() },
                { "pending_support_rewards", PendingSupportRewards() },
                { "daily_tasks", DailyTasks(previous, next) },
                { "friend_news", FriendNews() }
            };
            // the reward calendar, as it advances (Commands.Events.cs)
            answer["calendar_advanced"] = AdvanceCalendar(next);
            answer["calendar_data"] = _state.User["calendar"];
            return Done(answer);
        }

        /// <summary>
        /// The friends' news of a simulation: the friend points to fetch, the invites waiting for the player's
        /// answer, the relations holding messages of the friend the player has not read and the friends' gifts,
        /// handed over now (Commands.Friends.cs).
        /// </summary>
        private JObject FriendNews()
        {
            var relations = _state.Friends["relations"].OfType<JObject>().Where(r => r["Deleted"] == null || r["Deleted"].Type == JTokenType.Null).ToList();
            var messages = _state.Friends["messages"];
            return new JObject
            {
                { "Points", PointsToFetch() },
                { "current_invites", relations.Count(r => r["Friends"].Any(e => (string)e["user_id"] == _state.UserId && (int)e["State"] == 2)) },
                { "friends_with_messages", new JArray(relations.Where(r => messages[(string)r["_id"]] != null
                    && messages[(string)r["_id"]].Any(m => (string)m["Sender"] != _state.UserId && m["read"] == null)).Select(r => r["_id"])) },
                { "received_gifts", ReceivedGifts() }
            };
        }

        private JObject GrantXp(JObject data)
        {
            _state.User["current_xp"] = (long)_state.User["current_xp"] + (long)data["amount"];
            return Done();
        }

        /// <summary>
        /// A higher level is reached with the xp of user.getLevels (entries {"level", "needed_xp"}). Each level
        /// gained brings a friend gift selection (gift_selection_ids, one a level, null where the friends are
        /// locked), pending until the player chooses one of its products.
        /// </summary>
        private JObject LevelUp(JObject data)
        {
            int level = (int)data["level"];
            int current = (int)_state.User["current_level"];
            if (level <= current)
            {
                return Failed("level " + level + " does not follow " + current);
            }
            var levels = _state.Template("user", "getLevels") as JArray;
            var template = levels == null ? null : levels.FirstOrDefault(l => (int)l["level"] == level);
            if (template != null && (long)_state.User["current_xp"] < (long)template["needed_xp"])
            {
                return Failed("not enough xp for level " + level);
            }
            if (_state.User["pending_friend_gifts"] == null)
            {
                _state.User["pending_friend_gifts"] = new JArray();
            }
            var selections = data["gift_selection_ids"] as JArray ?? new JArray();
            for (int i = 0; i < selections.Count; i++)
            {
                if (selections[i].Type != JTokenType.Null)
                {
                    var gift = new JObject { { "_id", selections[i] }, { "product_ids", RollFriendGifts(current + 1 + i) }, { "Level", current + 1 + i } };
                    ((JArray)_state.User["pending_friend_gifts"]).Add(gift);
                }
            }
            _state.User["current_level"] = level;
            return Done();
        }

        /// <summary>
        /// The three products of a level's friend gift selection, drawn as the client draws them
        /// (FriendGiftsManager.RollFriendGifts): from the products in_friend_gift up to friend_gift_level_range
        /// levels above it, in the templates' order, each once.
        /// </summary>
        private JArray RollFriendGifts(int level)
        {
            var possible = _state.Template("products", "getProducts")["Templates"]
                .Where(p => (bool?)p["in_friend_gift"] == true && (int)p["min_level"] <= level + _state.Constant("friend_gift_level_range")).ToList();
            var selected = new JArray();
            for (int i = 0; i < 3; i++)
            {
                int index = _state.Draw(possible.Count);
                selected.Add(possible[index]["_id"]);
                possible.RemoveAt(index);
            }
            return selected;
        }

        /// <summary>
        /// Notes an id in one of the player's lists (tips read, dialogues finished, triggers executed).
        /// </summary>
        private JObject Remember(string list, string id)
        {
            if (_state.User[list] == null)
            {
                _state.User[list] = new JArray();
            }
            var ids = (JArray)_state.User[list];
            if (!ids.Any(t => (string)t == id))
            {
                ids.Add(id);
            }
            return Done();
        }

        private JObject CollectWaste(JObject data)
        {
            var waste = (JArray)_state.Park["waste"];
            var found = waste.OfType<JObject>().FirstOrDefault(w => (string)w["_id"] == (string)data["instance_id"]);
            if (found == null)
            {
                return Failed("no waste " + data["instance_id"]);
            }
            found.Remove();
            return Done();
        }

        /// <summary>
        /// Renames the player's login, unless another user has the name (State "user_exists").
        /// </summary>
        private JObject SetLogin(JObject data)
        {
            string login = ((string)data["login"] ?? string.Empty).Trim();
            bool taken = _state.Friends["users"].Any(u => string.Equals((string)u["login"], login, StringComparison.OrdinalIgnoreCase));
            if (login.Length == 0 || taken)
            {
                return Done(new JObject { { "Success", false }, { "State", login.Length == 0 ? "invalid" : "user_exists" }, { "Username", login } });
            }
            _state.User["login"] = login;
            _state.Account["login"] = login;
            if (_state.User["Settings"] is JObject settings)
            {
                settings["username_validated"] = true;
            }
            return Done(new JObject { { "Success", true }, { "State", "ok" }, { "Username", login } });
        }

        private JObject SaveSettings(JObject data)
        {
            _state.User["Settings"] = data["settings"];
            return Done();
        }

        #endregion
    }
}
