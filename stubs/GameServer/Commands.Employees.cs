// Stand-in for the game's server: the staff building's commands (hiring, contracts, slots, firing, assigning a
// zookeeper) and the employees' work in the park, with the upkeep of the park they share with the player (waste
// on the paths and in the bins, plants to water, visitors' waste and purchases at the stores). A team is hired
// into a free unlocked slot of the staff building for a number of days at its template's price per day
// (park.getEmployeeTeams); a locked slot is bought for employee_slot_base_cost premium plus
// employee_slot_level_difference_factor per level the player lacks of its min_level. A contract of the warehouse
// (a product with employee_info) hires its team free for its days.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Commands
    {
        partial void RegisterEmployees()
        {
            _handlers["hireEmployee"] = HireEmployee;
            _prices["hireEmployee"] = d => ContractPrice((string)d["template_id"], (int)d["days"]);
            _handlers["hireFreeEmployee"] = HireFreeEmployee;
            _handlers["extendEmployeeContract"] = ExtendEmployeeContract;
            _prices["extendEmployeeContract"] = d => ContractPrice((string)Team((string)d["employee_team_instance_id"])?["employee_team_id"], (int)d["days"]);
            _handlers["buyEmployeeSlot"] = BuyEmployeeSlot;
            _prices["buyEmployeeSlot"] = SlotPrice;
            _handlers["fireEmployee"] = FireEmployee;
            _handlers["expireEmployee"] = ExpireEmployee;
            _handlers["assignEnclosure"] = d => AssignEnclosure(d, (string)d["enclosure_id"]);
            _handlers["dismissEnclosure"] = d => AssignEnclosure(d, null);
            _handlers["employeeWaterPlant"] = d => EmployeeWork(d, WaterPlant(d), WaterXp(d));
            _handlers["employeeCollectWaste"] = d => EmployeeWork(d, CollectWaste(d), (int)_state.Constant("xp_per_collected_waste"));
            _handlers["employeeCollectWasteBin"] = d =>
            {
                int xp = WasteBinXp(d);
                return EmployeeWork(d, EmptyWasteBin(d, false), xp);
            };
            _handlers["employeeSatisfyAnimalNeed"] = d => EmployeeWork(d, SatisfyAnimalNeed(d), NeedXp(d));
            _handlers["employeeRechargeEnclousreObject"] = RechargeEnclosureObject;
            _handlers["grantEmployeeXP"] = GrantEmployeeXp;
            _handlers["waterPlant"] = WaterPlant;
            _handlers["collectWaste"] = CollectWasteByPlayer;
            _handlers["dropWaste"] = DropWaste;
            _handlers["addWasteToBin"] = AddWasteToBin;
            _handlers["collectWasteBin"] = d => EmptyWasteBin(d, true);
            _handlers["performPurchase"] = PerformPurchase;
            _handlers["purchaseExpired"] = d => PurchaseDone(d);
        }

        private JArray Teams
        {
            get
            {
                if (_state.Park["employee_teams"] == null)
                {
                    _state.Park["employee_teams"] = new JArray();
                }
                return (JArray)_state.Park["employee_teams"];
            }
        }

        private JObject Team(string id)
        {
            return Teams.OfType<JObject>().FirstOrDefault(t => (string)t["_id"] == id);
        }

        private JObject TeamTemplate(string id)
        {
            var teams = _state.Template("park", "getEmployeeTeams") as JArray;
            return teams == null ? null : teams.OfType<JObject>().FirstOrDefault(t => (string)t["_id"] == id);
        }

        private JObject Slot(JObject data, out JObject building)
        {
            string slotId = (string)data["slot_instance_id"];
            building = List(Kinds["Building"]).OfType<JObject>().FirstOrDefault(b => (string)b["_id"] == (string)data["building_instance_id"]);
            return building == null || building["employee_slots"] == null ? null
                : building["employee_slots"].OfType<JObject>().FirstOrDefault(s => (string)s["_id"] == slotId);
        }

        /// <summary>A team's contract of some days: its price per day times the days.</summary>
        private JToken ContractPrice(string teamTemplateId, int days)
        {
            var template = TeamTemplate(teamTemplateId);
            var price = template == null ? null : template["price_per_day"];
            if (price == null)
            {
                return null;
            }
            return new JObject { { "price", (int)price["price"] * days }, { "currency", price["currency"] ?? "Default" } };
        }

        private JToken SlotPrice(JObject data)
        {
            JObject building;
            var slot = Slot(data, out building);
            var prototype = building == null ? null : Prototype(Kinds["Building"], (string)building["building_id"]);
            var template = prototype == null || prototype["employee_slots"] == null ? null
                : prototype["employee_slots"].FirstOrDefault(t => (string)t["slot_id"] == (string)slot?["template_id"]);
            int missing = Math.Max(0, ((int?)template?["min_level"] ?? 0) - (int)_state.User["current_level"]);
            int price = (int)(_state.Constant("employee_slot_base_cost") + _state.Constant("employee_slot_level_difference_factor") * missing);
            return new JObject { { "price", price }, { "currency", "Premium" } };
        }

        /// <summary>
        /// Hires a team into a free unlocked slot (with the ids the client gave it), or rehires the expired team
        /// of the slot, for the days given.
        /// </summary>
        private JObject HireEmployee(JObject data)
        {
            var refused = HireTeam(data, (int)data["days"]);
            return refused ?? Paid();
        }

        /// <summary>
        /// Hires a team free for a contract of the warehouse (user_product_id: a product whose employee_info names
        /// the team and its hire_duration in days), as hireEmployee; the contract leaves the warehouse.
        /// </summary>
        private JObject HireFreeEmployee(JObject data)
        {
            var product = Warehouse.OfType<JObject>().FirstOrDefault(p => (string)p["_id"] == (string)data["user_product_id"]);
            var template = product == null || (int)product["count"] < 1 ? null : ProductTemplate((string)product["product_id"]);
            var contract = template == null ? null : template["employee_info"];
            if (contract == null || (string)contract["employee_team_id"] != (string)data["template_id"])
            {
                return Failed("no contract for " + data["template_id"] + " in the warehouse");
            }
            var refused = HireTeam(data, (int)contract["hire_duration"]);
            if (refused != null)
            {
                return refused;
            }
            AddProduct((string)product["product_id"], -1, null);
            return Done();
        }

        /// <summary>The team hired into the slot for the days given; null, or the reason it is refused.</summary>
        private JObject HireTeam(JObject data, int days)
        {
            JObject building;
            var slot = Slot(data, out building);
            var template = TeamTemplate((string)data["template_id"]);
            if (slot == null || template == null || !(bool)slot["unlocked"])
            {
                return Failed("no unlocked slot " + data["slot_instance_id"] + " for " + data["template_id"]);
            }
            long contract = CommandTime(data) + days * 86400L;
            var occupant = Team((string)slot["employee_team_id"]);
            if (occupant != null)
            {
                if (!(bool)occupant["expired"])
                {
                    return Failed("slot " + slot["_id"] + " is taken");
                }
                occupant["expired"] = false;
                occupant["contract_time"] = contract;
                return null;
            }
            string teamId = (string)data["forced_team_id"] ?? _state.NewId();
            var ids = (data["forced_employee_ids"] as JArray ?? new JArray()).Select(t => (string)t).ToList();
            var employees = new JArray();
            int i = 0;
            foreach (var employeeId in template["employees"])
            {
                employees.Add(new JObject { { "_id", i < ids.Count ? ids[i] : _state.NewId() }, { "employee_id", employeeId }, { "work_log", new JArray() } });
                i++;
            }
            Teams.Add(new JObject
            {
                { "_id", teamId }, { "employee_team_id", template["_id"] }, { "contract_time", contract }, { "expired", false }, { "employees", employees }
            });
            slot["employee_team_id"] = teamId;
            return null;
        }

        private JObject ExtendEmployeeContract(JObject data)
        {
            var team = Team((string)data["employee_team_instance_id"]);
            if (team == null)
            {
                return Failed("no team " + data["employee_team_instance_id"]);
            }
            long contract = Math.Max((long)team["contract_time"], CommandTime(data));
            team["contract_time"] = contract + (int)data["days"] * 86400L;
            team["expired"] = false;
            return Paid();
        }

        private JObject BuyEmployeeSlot(JObject data)
        {
            JObject building;
            var slot = Slot(data, out building);
            if (slot == null || (bool)slot["unlocked"])
            {
                return Failed("no locked slot " + data["slot_instance_id"]);
            }
            slot["unlocked"] = true;
            return Paid();
        }

        /// <summary>The team leaves the park and its slot is free.</summary>
        private JObject FireEmployee(JObject data)
        {
            var team = Team((string)data["instance_id"]);
            if (team == null)
            {
                return Failed("no team " + data["instance_id"]);
            }
            team.Remove();
            foreach (var slot in List(Kinds["Building"]).Where(b => b["employee_slots"] != null).SelectMany(b => b["employee_slots"])
                .Where(s => (string)s["employee_team_id"] == (string)team["_id"]))
            {
                slot["employee_team_id"] = null;
            }
            return Done();
        }

        private JObject ExpireEmployee(JObject data)
        {
            foreach (var expired in (data["employee_teams"] as JArray ?? new JArray()).Select(t => Team((string)t["_id"])).Where(t => t != null))
            {
                if ((long)expired["contract_time"] <= _state.Clock() + 60)
                {
                    expired["expired"] = true;
                }
            }
            return Done();
        }

        private JObject Employee(string id, out JObject team)
        {
            foreach (JObject each in Teams.OfType<JObject>())
            {
                var found = each["employees"].OfType<JObject>().FirstOrDefault(e => (string)e["_id"] == id);
                if (found != null)
                {
                    team = each;
                    return found;
                }
            }
            team = null;
            return null;
        }

        /// <summary>A zookeeper looks after an enclosure (or none).</summary>
        private JObject AssignEnclosure(JObject data, string enclosureId)
        {
            JObject team;
            var employee = Employee((string)data["empoyee_instance_id"], out team);
            if (employee == null)
            {
                return Failed("no employee " + data["empoyee_instance_id"]);
            }
            if (enclosureId != null && Find(Kinds["Enclosure"], new JObject { { "instance_id", enclosureId } }) == null)
            {
                return Failed("no enclosure " + enclosureId);
            }
            employee["enclosure_id"] = enclosureId;
            return Done();
        }

        /// <summary>
        /// An employee's work is noted in its work log (the xp it collects for the player, granted by
        /// grantEmployeeXP) once the work itself is done.
        /// </summary>
        private JObject EmployeeWork(JObject data, JObject work, int xp)
        {
            JObject team;
            var employee = Employee((string)data["employee_instance_id"], out team);
            if (employee == null || !(bool)work["success"])
            {
                return employee == null ? Failed("no employee " + data["employee_instance_id"]) : work;
            }
            var type = data["work_type"];
            var log = (JArray)(employee["work_log"] ?? (employee["work_log"] = new JArray()));
            var entry = log.OfType<JObject>().FirstOrDefault(w => JToken.DeepEquals(w["work_type"], type));
            if (entry == null)
            {
                entry = new JObject { { "work_type", type }, { "xp_collected", 0 }, { "amount", 0 } };
                log.Add(entry);
            }
            entry["xp_collected"] = (int)entry["xp_collected"] + xp;
            entry["amount"] = (int)entry["amount"] + 1;
            return work;
        }

        private JObject GrantEmployeeXp(JObject data)
        {
            JObject team;
            var employee = Employee((string)data["instance_id"], out team);
            if (employee == null)
            {
                return Failed("no employee " + data["instance_id"]);
            }
            int xp = 0;
            foreach (JObject work in (employee["work_log"] as JArray ?? new JArray()).OfType<JObject>())
            {
                xp += (int)work["xp_collected"];
                work["xp_collected"] = 0;
                work["amount"] = 0;
            }
            _state.User["current_xp"] = (long)_state.User["current_xp"] + xp;
            return Done();
        }

        private JObject Plant(JObject data, out JObject prototype)
        {
            var plant = Find(Kinds["Decoration"], data);
            prototype = plant == null ? null : Prototype(Kinds["Decoration"], (string)plant["decoration_id"]);
            return prototype == null || prototype["water_duration"] == null ? null : plant;
        }

        private int WaterXp(JObject data)
        {
            JObject prototype;
            return Plant(data, out prototype) == null ? 0 : (int?)prototype["water_xp"] ?? 0;
        }

        /// <summary>A plant is watered (when the client watered it): it needs water again after its template's water_duration.</summary>
        private JObject WaterPlant(JObject data)
        {
            JObject prototype;
            var plant = Plant(data, out prototype);
            if (plant == null)
            {
                return Failed("no plant " + data["instance_id"]);
            }
            plant["water_time"] = CommandTime(data) + (long)prototype["water_duration"];
            if (data["employee_instance_id"] == null)
            {
                _state.User["current_xp"] = (long)_state.User["current_xp"] + ((int?)prototype["water_xp"] ?? 0);
            }
            return Done();
        }

        /// <summary>The player picks up a piece of waste: xp_per_collected_waste.</summary>
        private JObject CollectWasteByPlayer(JObject data)
        {
            var result = CollectWaste(data);
            if ((bool)result["success"])
            {
                _state.User["current_xp"] = (long)_state.User["current_xp"] + (long)_state.Constant("xp_per_collected_waste");
            }
            return result;
        }

        /// <summary>Visitors dropped waste on the paths (pieces with the ids the client gave them).</summary>
        private JObject DropWaste(JObject data)
        {
            var waste = (JArray)(_state.Park["waste"] ?? (_state.Park["waste"] = new JArray()));
            foreach (JObject piece in (data["spawned_waste"] as JArray ?? new JArray()).OfType<JObject>())
            {
                waste.Add(new JObject { { "_id", piece["_id"] }, { "cell_x", piece["cell_x"] }, { "cell_y", piece["cell_y"] }, { "cell_z", piece["cell_z"] ?? 0 } });
            }
            return Done();
        }

        private JObject WasteBin(JObject data)
        {
            var bin = Find(Kinds["Building"], data);
            var prototype = bin == null ? null : Prototype(Kinds["Building"], (string)bin["building_id"]);
            return prototype == null || (string)prototype["building_type"] != "waste_bin" ? null : bin;
        }

        private JObject AddWasteToBin(JObject data)
        {
            var bin = WasteBin(data);
            if (bin == null)
            {
                return Failed("no waste bin " + data["instance_id"]);
            }
            int cap = (int)Prototype(Kinds["Building"], (string)bin["building_id"])["waste_cap"];
            int current = (int?)bin["current_waste"] ?? 0;
            if (current >= cap)
            {
                return Failed("waste bin " + data["instance_id"] + " is full");
            }
            bin["current_waste"] = current + 1;
            return Done();
        }

        /// <summary>The xp of emptying a waste bin: xp_per_collected_waste for each piece in it.</summary>
        private int WasteBinXp(JObject data)
        {
            var bin = WasteBin(data);
            return bin == null ? 0 : ((int?)bin["current_waste"] ?? 0) * (int)_state.Constant("xp_per_collected_waste");
        }

        /// <summary>
        /// The client's simulation of an absence put waste into the bins: of the waste it had to distribute, what it
        /// did not spawn on the paths, piece by piece into each bin up to its waste_cap.
        /// </summary>
        private void DistributeWasteToBins(JObject data)
        {
            int pieces = (int)((((float?)data["total_waste_to_distribute"] ?? 0) - ((float?)data["spawned_waste"] ?? 0)) / 100);
            foreach (var bin in List(Kinds["Building"]).OfType<JObject>().Where(b => (string)Prototype(Kinds["Building"], (string)b["building_id"])?["building_type"] == "waste_bin"))
            {
                int current = (int?)bin["current_waste"] ?? 0;
                int put = Math.Max(0, Math.Min(pieces, (int)Prototype(Kinds["Building"], (string)bin["building_id"])["waste_cap"] - current));
                bin["current_waste"] = current + put;
                pieces -= put;
            }
        }

        /// <summary>A waste bin is emptied: by the player, who gets xp_per_collected_waste for each piece, or by a garbageman.</summary>
        private JObject EmptyWasteBin(JObject data, bool byPlayer)
        {
            var bin = WasteBin(data);
            if (bin == null)
            {
                return Failed("no waste bin " + data["instance_id"]);
            }
            bin["current_waste"] = 0;
            if (byPlayer)
            {
                // the bin also holds the waste the client's simulation of an absence put in: its xp as the client
                // grants it, up to a full bin's
                int cap = (int)Prototype(Kinds["Building"], (string)bin["building_id"])["waste_cap"];
                long xp = Math.Min((long?)data["granted_xp"] ?? 0, cap * (long)_state.Constant("xp_per_collected_waste"));
                _state.User["current_xp"] = (long)_state.User["current_xp"] + xp;
            }
            return Done();
        }

        /// <summary>
        /// A visitor's wish of a purchase type (StoreType: Drink, Ice, Snack, Souvenir) is done, bought or expired:
        /// the park's value of the type is the client's, less the 100 of one wish.
        /// </summary>
        private JObject PurchaseDone(JObject data)
        {
            var types = new[] { "Drink", "Ice", "Snack", "Souvenir" };
            var type = data["purchase_type"];
            string name = type.Type == JTokenType.Integer ? types[(int)type] : (string)type;
            var purchase = _state.Park["purchase_info"]?["purchase_types"]?.FirstOrDefault(t => (string)t["type"] == name);
            if (purchase == null)
            {
                return Failed("no purchase type " + name);
            }
            purchase["value"] = Math.Max(0f, (float)data["purchase_value"] - 100f);
            return Done();
        }

        /// <summary>A visitor bought at a store: the store takes its template's money_increase, up to its money_cap.</summary>
        private JObject PerformPurchase(JObject data)
        {
            var store = Find(Kinds["Building"], new JObject { { "instance_id", data["building_instance_id"] } });
            var template = store == null ? null : Prototype(Kinds["Building"], (string)store["building_id"])?["store_info"];
            if (template == null || store["store_info"] == null)
            {
                return Failed("no store " + data["building_instance_id"]);
            }
            var info = store["store_info"];
            info["Money"] = Math.Min((float?)info["money_cap"] ?? 0f, ((float?)info["Money"] ?? 0f) + (float)template["money_increase"]);
            return PurchaseDone(data);
        }

        /// <summary>
        /// The visitors' purchases while the player was away (more than two minutes: the client's simulation of an
        /// absence, VisitorPurchaseManager), for the seconds and visitors the ticket office is counted for: each
        /// purchase type's value grows by its purchase_type_..._per_hour_per_visitor for every visitor (as 100) and
        /// hour, each 100 of it buys at an open store of the type (connected, not being built or upgraded) below its
        /// money_cap, for the store's money_increase; what is left is kept below 100 for every four visitors begun.
        /// </summary>
        private void SellToStoresWhileAway(long seconds, int visitors, long absent)
        {
            var types = _state.Park["purchase_info"]?["purchase_types"] as JArray;
            if (absent <= 120 || types == null)
            {
                return;
            }
            var stores = List(Kinds["Building"]).OfType<JObject>().Reverse().Where(b => b["store_info"] != null && (bool?)b["connected_to_entrance"] != false
                && Due(b["completion_time"], _state.Clock()) && !(b["Upgrades"] as JArray ?? new JArray()).Any(u => !(bool)(u["Finished"] ?? false))).ToList();
            foreach (var type in types.OfType<JObject>())
            {
                string name = (string)type["type"];
                float value = ((float?)type["value"] ?? 0f) + _state.Constant("purchase_type_" + name.ToLowerInvariant() + "_per_hour_per_visitor") * seconds * (visitors * 100) / 3600f;
                bool sold = true;
                while (value >= 100 && sold)
                {
                    sold = false;
                    foreach (var store in stores.Where(s => value >= 100))
                    {
                        var template = Prototype(Kinds["Building"], (string)store["building_id"])?["store_info"];
                        var info = store["store_info"];
                        float money = (float?)info["Money"] ?? 0f;
                        float cap = (float?)info["money_cap"] ?? 0f;
                        if (template != null && template["store_types"].Any(t => (string)t == name) && money < cap)
                        {
                            info["Money"] = Math.Min(cap, money + (float)template["money_increase"]);
                            value -= 100;
                            sold = true;
                        }
                    }
                }
                type["value"] = Math.Min(value, (float)Math.Ceiling(visitors / 4f) * 100f);
            }
        }

        /// <summary>The need (need_type "food", "care" or "play") of the animals of an enclosure, and how many they are.</summary>
        private JObject EnclosureNeed(JObject data, out JObject enclosure, out int animals)
        {
            string need = (string)data["need_type"] ?? string.Empty;
            enclosure = Find(Kinds["Enclosure"], data);
            var contained = enclosure == null ? new List<JObject>() : AnimalsIn((string)enclosure["_id"]).ToList();
            animals = contained.Count;
            return need.Length == 0 ? null : Need(AnimalTemplate(contained.FirstOrDefault()), char.ToUpperInvariant(need[0]) + need.Substring(1));
        }

        private int NeedXp(JObject data)
        {
            JObject enclosure;
            int animals;
            var need = EnclosureNeed(data, out enclosure, out animals);
            return need == null ? 0 : animals * (int)need["xp"];
        }

        /// <summary>
        /// A zookeeper fed, cleaned or played with the animals of its enclosure: the need comes again after its
        /// duration (the need's XP goes to the zookeeper's work log, for the player to collect).
        /// </summary>
        private JObject SatisfyAnimalNeed(JObject data)
        {
            JObject enclosure;
            int animals;
            var need = EnclosureNeed(data, out enclosure, out animals);
            if (need == null)
            {
                return Failed("no need " + data["need_type"] + " of enclosure " + data["instance_id"]);
            }
            enclosure[((string)data["need_type"]).ToLowerInvariant() + "_time"] = CommandTime(data) + (long)need["Duration"];
            return Done();
        }

        /// <summary>
        /// A zookeeper refilled an empty object of its enclosure (object_instance_id) free, as the object's ReCharge: a
        /// feeding trough to feeding_trough_charge_gain_free charges of feeding_trough_xp_factor_free, a cleaning
        /// place or toy to enclosure_object_charge_gain of XP factor 1 (work of no XP).
        /// </summary>
        private JObject RechargeEnclosureObject(JObject data)
        {
            JObject team;
            var employee = Employee((string)data["employee_instance_id"], out team);
            var found = Find(Kinds["EnclosureObject"], new JObject { { "instance_id", data["object_instance_id"] } });
            var type = found == null || (string)found["enclosure_instance_id"] != (string)data["instance_id"] ? null
                : (string)EnclosureObjectTemplate(found)?["Type"];
            if (employee == null || type == null || !ObjectNeeds.ContainsKey(type))
            {
                return Failed("no employee " + data["employee_instance_id"] + " or no object to charge " + data["object_instance_id"] + " in " + data["instance_id"]);
            }
            bool feeding = type == "Feeding";
            found["Charges"] = (int)_state.Constant(feeding ? "feeding_trough_charge_gain_free" : "enclosure_object_charge_gain");
            found["xp_factor"] = feeding ? (int)_state.Constant("feeding_trough_xp_factor_free") : 1;
            return Done();
        }
    }
}
