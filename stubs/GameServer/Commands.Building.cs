// Stand-in for the game's server: the commands of building in the park and of its areas. An object is built from
// the player's warehouse (create<Kind> with the user_product_id its product was bought or kept under, Commands.cs);
// an enclosure or building under construction is finished once its completion_time has come, or at once for the
// buy option "finish_<kind>_base" per hour begun; a building's upgrade (the "upgrades" of its prototype: id, stage,
// upgrade_duration, min_level, price, upgrade_boni) runs until its completion_time, or is accelerated for
// "finish_upgrade_base" per hour begun, and is then finished: the building reaches its stage and the boni apply
// (money_cap raises a ticket office's max_money). A park area of extension.getExtensions is bought when the
// areas before it are unlocked and the player has its level. A building or enclosure is connected to the
// entrance by the paths or not, as the client finds it (pathConnectionChanged).
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Commands
    {
        partial void RegisterBuilding()
        {
            foreach (var kind in new[] { "Enclosure", "Building" })
            {
                var k = Kinds[kind];
                string option = "finish_" + kind.ToLowerInvariant() + "_base";
                _handlers["finish" + kind] = d => FinishConstruction(k, d);
                _handlers["accelerate" + kind] = d => AccelerateConstruction(k, d);
                _prices["accelerate" + kind] = d => PerHourBegun(option, (long?)(Find(k, d) ?? new JObject())["completion_time"], CommandTime(d));
            }
            _handlers["startUpgrade"] = StartUpgrade;
            _handlers["buyAccelerateUpgrade"] = AccelerateUpgrade;
            _handlers["finishUpgrade"] = FinishUpgrade;
            _prices["startUpgrade"] = d => UpgradeTemplate(d)?["price"];
            _prices["buyAccelerateUpgrade"] = d => PerHourBegun("finish_upgrade_base", (long?)(CurrentUpgrade(d) ?? new JObject())["completion_time"], CommandTime(d));
            _handlers["buyExtension"] = BuyExtension;
            _prices["buyExtension"] = d => Extension((string)d["extension_id"])?["price"];
            _handlers["pathConnectionChanged"] = PathConnectionChanged;
        }

        /// <summary>A building or enclosure is now connected to the entrance by the paths, or no longer.</summary>
        private JObject PathConnectionChanged(JObject data)
        {
            var found = Find(Kinds["Building"], data) ?? Find(Kinds["Enclosure"], data);
            if (found == null)
            {
                return Failed("no building or enclosure " + data["instance_id"]);
            }
            found["connected_to_entrance"] = (bool)data["connected"];
            return Done();
        }

        /// <summary>
        /// Takes the product an object is built from out of the warehouse: the user product named, else the product
        /// whose construction_info builds the prototype; false if the warehouse holds none. While the user product
        /// holds bought ones (its xp_count), the object grants its construction_info's placement_xp; as in the
        /// client (WarehouseManager.InternalRemoveProduct), taking one out lowers xp_count only to the count left.
        /// </summary>
        private bool TakeProduct(string prototypeId, string userProductId)
        {
            var products = _state.Template("products", "getProducts");
            var builds = products == null ? new JToken[0] : products.SelectTokens("$..[?(@.construction_info.object_id == '" + prototypeId + "')]").ToArray();
            var product = Warehouse.OfType<JObject>().Where(p => (int)p["count"] > 0)
                .FirstOrDefault(p => (string)p["_id"] == userProductId || builds.Any(b => (string)b["_id"] == (string)p["product_id"]));
            if (product == null)
            {
                return false;
            }
            product["count"] = (int)product["count"] - 1;
            product["last_updated"] = _state.Clock();
            if (((int?)product["xp_count"] ?? 0) > 0)
            {
                product["xp_count"] = Math.Min((int)product["xp_count"], (int)product["count"]);
                var template = builds.FirstOrDefault(b => (string)b["_id"] == (string)product["product_id"]);
                _state.User["current_xp"] = (long)_state.User["current_xp"] + ((long?)template?["construction_info"]?["placement_xp"] ?? 0);
            }
            return true;
        }

        /// <summary>
        /// The buy option's price ({"price", "currency"}) once for every hour begun from the command's time (the
        /// client's price) until the time given.
        /// </summary>
        private JToken PerHourBegun(string option, long? until, long from)
        {
            var price = BuyOptionPrice(option);
            if (price == null || until == null)
            {
                return null;
            }
            long hours = Math.Max(0, (long)Math.Ceiling((until.Value - from) / 3600.0));
            return new JObject { { "price", (long)price["price"] * hours }, { "currency", price["currency"] } };
        }

        /// <summary>
        /// When the client ran the command: its client_time (the server's clock as the client reckons it), if that
        /// lies within the last day and not ahead of now; else now. A batch reaches the server up to 15 s later.
        /// </summary>
        private long CommandTime(JObject data)
        {
            long now = _state.Clock();
            var time = data["client_time"];
            if (time == null || time.Type != JTokenType.Date)
            {
                return now;
            }
            long at = new DateTimeOffset(DateTime.SpecifyKind((DateTime)time, DateTimeKind.Utc)).ToUnixTimeSeconds();
            return at <= now + 5 && at > now - 86400 ? Math.Min(at, now) : now;
        }

        private static bool Due(JToken time, long now)
        {
            return time == null || time.Type == JTokenType.Null || (long)time <= now;
        }

        #region construction

        private JObject FinishConstruction(string[] kind, JObject data)
        {
            var found = Find(kind, data);
            if (found == null)
            {
                return Failed("no object " + data["instance_id"]);
            }
            if (!Due(found["completion_time"], CommandTime(data) + 5))
            {
                return Failed("under construction until " + found["completion_time"]);
            }
            found.Remove("completion_time");
            return Done();
        }

        private JObject AccelerateConstruction(string[] kind, JObject data)
        {
            var found = Find(kind, data);
            if (found == null)
            {
                return Failed("no object " + data["instance_id"]);
            }
            found.Remove("completion_time");
            return Paid();
        }

        #endregion

        #region upgrades

        private JObject Upgradable(JObject data)
        {
            return Find(Kinds["Building"], data);
        }

        private JToken UpgradeTemplate(JObject data)
        {
            var building = Upgradable(data);
            var prototype = building == null ? null : Prototype(Kinds["Building"], (string)building["building_id"]);
            var upgrades = prototype == null ? null : prototype["upgrades"] as JArray;
            return upgrades == null ? null : upgrades.FirstOrDefault(u => (string)u["id"] == (string)data["upgrade_id"]);
        }

        private JObject CurrentUpgrade(JObject data)
        {
            var building = Upgradable(data);
            var upgrades = building == null ? null : building["Upgrades"] as JArray;
            return upgrades == null ? null : upgrades.OfType<JObject>()
                .FirstOrDefault(u => (string)u["upgrade_id"] == (string)data["upgrade_id"] && !(bool)(u["Finished"] ?? false));
        }

        /// <summary>
        /// Starts the building's next stage, if no upgrade runs, the player has its level and it follows the stage reached.
        /// </summary>
        private JObject StartUpgrade(JObject data)
        {
            var building = Upgradable(data);
            var template = UpgradeTemplate(data);
            if (building == null || template == null)
            {
                return Failed("no upgrade " + data["upgrade_id"] + " of " + data["instance_id"]);
            }
            if (building["Upgrades"] == null)
            {
                building["Upgrades"] = new JArray();
            }
            var upgrades = (JArray)building["Upgrades"];
            if (upgrades.Any(u => !(bool)(u["Finished"] ?? false)))
            {
                return Failed("an upgrade runs");
            }
            if ((int)template["stage"] != ((int?)building["upgrade_stage"] ?? 0) + 1 || (int)template["min_level"] > (int)_state.User["current_level"])
            {
                return Failed("upgrade " + data["upgrade_id"] + " is not the next or needs level " + template["min_level"]);
            }
            upgrades.Add(new JObject
            {
                { "upgrade_id", template["id"] },
                { "completion_time", CommandTime(data) + (long)template["upgrade_duration"] },
                { "Finished", false }
            });
            return Paid();
        }

        private JObject AccelerateUpgrade(JObject data)
        {
            var upgrade = CurrentUpgrade(data);
            if (upgrade == null)
            {
                return Failed("no upgrade " + data["upgrade_id"] + " runs");
            }
            upgrade["completion_time"] = CommandTime(data);
            return Paid();
        }

        private JObject FinishUpgrade(JObject data)
        {
            var upgrade = CurrentUpgrade(data);
            if (upgrade == null)
            {
                return Failed("no upgrade " + data["upgrade_id"] + " runs");
            }
            if (!Due(upgrade["completion_time"], CommandTime(data) + 5))
            {
                return Failed("upgrading until " + upgrade["completion_time"]);
            }
            var building = Upgradable(data);
            var template = UpgradeTemplate(data);
            upgrade["Finished"] = true;
            building["upgrade_stage"] = template["stage"];
            foreach (var bonus in (template["upgrade_boni"] as JArray ?? new JArray()).Where(b => (string)b["type"] == "money_cap"))
            {
                if (building["ticket_office_info"] is JObject office)
                {
                    office["max_money"] = (double)office["max_money"] + (double)bonus["amount"];
                }
            }
            return Done();
        }

        #endregion

        #region park areas

        private JToken Extension(string id)
        {
            var extensions = _state.Template("extension", "getExtensions") as JArray;
            return extensions == null ? null : extensions.FirstOrDefault(e => (string)e["_id"] == id);
        }

        private JObject BuyExtension(JObject data)
        {
            string id = (string)data["extension_id"];
            var extension = Extension(id);
            var unlocked = (JArray)_state.Park["unlocked_extensions"];
            if (extension == null || unlocked.Any(e => (string)e == id))
            {
                return Failed("no extension " + id + " to buy");
            }
            var missing = (extension["prev_extensions"] as JArray ?? new JArray()).Select(e => (string)e).Where(e => !unlocked.Any(u => (string)u == e)).ToList();
            if (missing.Count > 0 || (int)(extension["level"] ?? 0) > (int)_state.User["current_level"])
            {
                return Failed("extension " + id + " needs " + string.Join(", ", missing) + " and level " + extension["level"]);
            }
            unlocked.Add(id);
            var available = _state.Park["available_extensions"] as JArray;
            var listed = available == null ? null : available.FirstOrDefault(e => (string)e == id);
            if (listed != null)
            {
                listed.Remove();
            }
            return Paid();
        }

        #endregion
    }
}
