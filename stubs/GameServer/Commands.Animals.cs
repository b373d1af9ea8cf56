// Stand-in for the game's server: the commands of the animals and their breeding. An enclosure's needs (food,
// care, play) are met by the player (feeding, cleaning, playing) or accelerated for the buy option's price;
// either moves the need's time on by the animals' need duration and grants the need's XP for each animal. An
// animal is placed into an enclosure of its type with room for it, grows up at its adult_time, changes gender,
// and is freed from the warehouse for XP; placed, it gives its enclosure's needs their full duration again. An
// enclosure is extended for its extension price, which adds to its space. Its feeding trough, cleaning place or toy,
// charged by the player (a cleaning place or toy once when bought), meets its need as it comes due and keeps the XP
// until the player collects it. Breeding runs in the player's breeding slots (user "breeding_slots"); a parent or a
// slot resting after a breeding can be refreshed for the buy option's price.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Commands
    {
        // the XP of a need fed with each food type (VOAnimalNeed.GetXpGain): free once, normal twice, premium three times
        private static readonly Dictionary<string, int> FoodXpFactor = new Dictionary<string, int>
        {
            { "Free", 1 }, { "Normal", 2 }, { "Premium", 3 }
        };

        partial void RegisterAnimals()
        {
            _handlers["feedEnclosure"] = d => MeetNeed(d, "Food", FoodXpFactor[(string)d["food_type"] ?? "Free"]);
            _handlers["cleanEnclosure"] = d => MeetNeed(d, "Care", 1);
            _handlers["playWithAnimals"] = d => MeetNeed(d, "Play", 1);
            _handlers["accelerateFeeding"] = d => MeetNeed(d, "Food", FoodXpFactor["Premium"]);
            _handlers["accelerateCleaning"] = d => MeetNeed(d, "Care", 1);
            _handlers["acceleratePlaying"] = d => MeetNeed(d, "Play", 1);
            _prices["feedEnclosure"] = FeedingPrice;
            _prices["accelerateFeeding"] = d => BuyOptionPrice("accelerate_feeding_base");
            _prices["accelerateCleaning"] = d => BuyOptionPrice("accelerate_cleaning_base");
            _prices["acceleratePlaying"] = d => BuyOptionPrice("accelerate_playing_base");

            _handlers["extendEnclosure"] = ExtendEnclosure;
            _prices["extendEnclosure"] = d => Prototype(Kinds["Enclosure"], (string)Find(Kinds["Enclosure"], d)?["enclosure_id"])?["extension_price"];

            _handlers["createEnclosureObject"] = CreateEnclosureObject;
            _handlers["chargeFeedingTrough"] = ChargeFeedingTrough;
            _handlers["chargeEnclosureObject"] = ChargeEnclosureObject;
            _handlers["enclosureObjectUsed"] = EnclosureObjectUsed;
            _handlers["collectEnclosureObjectXp"] = CollectEnclosureObjectXp;
            _prices["chargeFeedingTrough"] = TroughPrice;
            _prices["chargeEnclosureObject"] = d => EnclosureObjectTemplate(Find(Kinds["EnclosureObject"], d))?["charge_price"];

            _handlers["createAnimalInEnclosure"] = CreateAnimalInEnclosure;
            _handlers["changeAnimalGender"] = ChangeAnimalGender;
            _handlers["growAnimal"] = GrowAnimal;
            _handlers["collectAnimalGrownReward"] = CollectAnimalGrownReward;
            _handlers["freeAnimal"] = FreeAnimal;

            _handlers["unlockBreedingSlot"] = UnlockBreedingSlot;
            _handlers["startBreeding"] = StartBreeding;
            _handlers["useBreedingFodder"] = UseBreedingFodder;
            _handlers["accelerateBreeding"] = d => WithBreeding(d, (slot, breeding) => breeding["breeding_time"] = CommandTime(d));
            _handlers["breedingSucceeded"] = BreedingSucceeded;
            _handlers["breedingFailed"] = BreedingFailed;
            _handlers["refreshAnimal"] = RefreshAnimal;
            _handlers["accelerateBreedingSlotCleaning"] = RefreshBreedingSlot;
            _prices["unlockBreedingSlot"] = d => SlotTemplate((string)d["template_id"])?["unlock_price"];
            _prices["startBreeding"] = d => AnimalTemplate(Animal((string)d["male_id"]))?["breeding_price"];
            _prices["useBreedingFodder"] = FodderPrice;
            _prices["accelerateBreeding"] = BreedingAccelerationPrice;
            _prices["refreshAnimal"] = d => PerHourBegun("refresh_animal_base", (long?)Animal((string)d["animal_id"])?["breeding_cooldown"], CommandTime(d));
            _prices["accelerateBreedingSlotCleaning"] = d => PerHourBegun("refresh_breeding_slot_base", (long?)Slot(d)?["cleaning_time"], CommandTime(d));
        }

        #region needs

        private IEnumerable<JObject> AnimalsIn(string enclosureId)
        {
            return List(Kinds["Animal"]).OfType<JObject>().Where(a => (string)a["enclosure_instance_id"] == enclosureId);
        }

        private JObject Animal(string id)
        {
            return List(Kinds["Animal"]).OfType<JObject>().FirstOrDefault(a => (string)a["_id"] == id);
        }

        private JObject AnimalTemplate(JObject animal)
        {
            return animal == null ? null : Prototype(Kinds["Animal"], (string)animal["animal_id"]);
        }

        private static JObject Need(JObject animalTemplate, string needType)
        {
            var needs = animalTemplate == null ? null : animalTemplate["needs_info"] as JArray;
            return needs == null ? null : needs.OfType<JObject>().FirstOrDefault(n => (string)n["need_type"] == needType);
        }

        /// <summary>
        /// The enclosure's animals have had what they need: the need comes again its duration after the client met
        /// it (CommandTime), and the player gets the need's XP for each animal (times the factor of the food given).
        /// </summary>
        private JObject MeetNeed(JObject data, string needType, int xpFactor)
        {
            var enclosure = Find(Kinds["Enclosure"], data);
            if (enclosure == null)
            {
                return Failed("no enclosure " + data["instance_id"]);
            }
            var animals = AnimalsIn((string)enclosure["_id"]).ToList();
            var need = Need(AnimalTemplate(animals.FirstOrDefault()), needType);
            if (need == null)
            {
                return Failed("no animal needs " + needType + " in " + enclosure["_id"]);
            }
            enclosure[needType.ToLowerInvariant() + "_time"] = CommandTime(data) + (long)need["Duration"];
            _state.User["current_xp"] = (long)_state.User["current_xp"] + animals.Count * (int)need["xp"] * xpFactor;
            return Done();
        }

        /// <summary>
        /// Feeding with free food costs nothing, normal food the need's base price for each animal, premium food
        /// a premium for each 250 of the base price (FeedingWidget).
        /// </summary>
        private JToken FeedingPrice(JObject data)
        {
            var enclosure = Find(Kinds["Enclosure"], data);
            var animals = enclosure == null ? new List<JObject>() : AnimalsIn((string)enclosure["_id"]).ToList();
            var need = Need(AnimalTemplate(animals.FirstOrDefault()), "Food");
            int basePrice = need == null ? 0 : (int)need["base_price"];
            switch ((string)data["food_type"])
            {
                case "Normal":
                    return new JObject { { "price", basePrice * animals.Count }, { "currency", "Default" } };
                case "Premium":
                    return new JObject { { "price", (int)Math.Ceiling(basePrice / 250f) * animals.Count }, { "currency", "Premium" } };
                default:
                    return new JObject { { "price", 0 }, { "currency", "Default" } };
            }
        }

        #endregion

        #region enclosures

        /// <summary>
        /// A built enclosure is extended by a piece beside it (ExtendEnclosureRequest): its space grows by the constant
        /// enclosure_extension_space_added, its cells (as the client writes them, CellSet.SerializeCompact) and its
        /// cell become the client's; it costs the enclosure's extension_price.
        /// </summary>
        private JObject ExtendEnclosure(JObject data)
        {
            var enclosure = Find(Kinds["Enclosure"], data);
            var completion = enclosure?["completion_time"];
            if (enclosure == null || (completion != null && completion.Type != JTokenType.Null && (long)completion > CommandTime(data)))
            {
                return Failed("no enclosure " + data["instance_id"] + " built");
            }
            int space = (int?)enclosure["Space"] ?? (int)Prototype(Kinds["Enclosure"], (string)enclosure["enclosure_id"])["Space"];
            enclosure["Space"] = space + (int)_state.Constant("enclosure_extension_space_added");
            enclosure["Extensions"] = ((int?)enclosure["Extensions"] ?? 0) + 1;
            enclosure["Cells"] = data["cells"];
            enclosure["cell_x"] = data["cell_x"];
            enclosure["cell_y"] = data["cell_y"];
            return Done();
        }

        #endregion

        #region enclosure objects

        // the need an enclosure object's type meets (EnclosureObjectFactory)
        private static readonly Dictionary<string, string> ObjectNeeds = new Dictionary<string, string>
        {
            { "Feeding", "Food" }, { "Cleaning", "Care" }, { "Toy", "Play" }
        };

        private JObject EnclosureObjectTemplate(JObject placed)
        {
            return placed == null ? null : Prototype(Kinds["EnclosureObject"], (string)placed["enclosure_object_id"]);
        }

        /// <summary>
        /// The placed enclosure object the command names, if it meets a need (a feeding trough, a cleaning place, a
        /// toy) and its type is among those given, else null; with the need it meets and the animals of its enclosure.
        /// </summary>
        private JObject ChargeableObject(JObject data, out string needType, out List<JObject> animals, params string[] types)
        {
            var placed = Find(Kinds["EnclosureObject"], data);
            string type = (string)EnclosureObjectTemplate(placed)?["Type"];
            needType = type != null && ObjectNeeds.ContainsKey(type) && types.Contains(type) ? ObjectNeeds[type] : null;
            animals = placed == null ? new List<JObject>() : AnimalsIn((string)placed["enclosure_instance_id"]).ToList();
            return needType == null ? null : placed;
        }

        /// <summary>
        /// Places an enclosure object (Create); one that meets a need, bought (its product's xp_count) and not a feeding
        /// trough, comes with the constant enclosure_object_charge_gain charges (CreateEnclosureObjectCommand).
        /// </summary>
        private JObject CreateEnclosureObject(JObject data)
        {
            var products = _state.Template("products", "getProducts");
            var builds = products == null ? new string[0] : products.SelectTokens("$..[?(@.construction_info.object_id == '" + (string)data["prototype_id"] + "')]").Select(p => (string)p["_id"]).ToArray();
            var product = Warehouse.OfType<JObject>().FirstOrDefault(p => builds.Contains((string)p["product_id"]));
            bool bought = product != null && ((int?)product["xp_count"] ?? 0) > 0;
            var result = Create(Kinds["EnclosureObject"], data);
            var placed = List(Kinds["EnclosureObject"]).OfType<JObject>().FirstOrDefault(o => (string)o["_id"] == (string)result["created_object_id"]);
            string type = (string)EnclosureObjectTemplate(placed)?["Type"];
            if (bought && type != null && type != "Feeding" && ObjectNeeds.ContainsKey(type))
            {
                placed["Charges"] = (int)_state.Constant("enclosure_object_charge_gain");
                placed["xp_factor"] = 1;
            }
            return result;
        }

        /// <summary>
        /// A feeding trough is filled with a food type for the animals of its enclosure: it holds the constant
        /// feeding_trough_charge_gain_&lt;food&gt; charges, and its XP is the food's feeding_trough_xp_factor_&lt;food&gt;
        /// times the need's (ChargeFeedingTroughRequest).
        /// </summary>
        private JObject ChargeFeedingTrough(JObject data)
        {
            string needType;
            List<JObject> animals;
            var trough = ChargeableObject(data, out needType, out animals, "Feeding");
            if (trough == null || animals.Count == 0)
            {
                return Failed("no feeding trough " + data["instance_id"] + " with animals");
            }
            string food = ((string)data["food_type"] ?? "Free").ToLowerInvariant();
            trough["Charges"] = (int)_state.Constant("feeding_trough_charge_gain_" + food);
            trough["xp_factor"] = (int)_state.Constant("feeding_trough_xp_factor_" + food);
            trough["charged_animal_id"] = animals[0]["animal_id"];
            return Done();
        }

        /// <summary>
        /// A trough's food costs what the feeding widget for troughs asks for each animal of its enclosure: nothing
        /// for free food, the need's base price for each charge of normal food, a premium for each 250 of the base
        /// price for each charge of premium food (FeedingWidget.InitTroughPrices).
        /// </summary>
        private JToken TroughPrice(JObject data)
        {
            string needType;
            List<JObject> animals;
            var trough = ChargeableObject(data, out needType, out animals, "Feeding");
            var need = Need(AnimalTemplate(animals.FirstOrDefault()), "Food");
            string food = (string)data["food_type"] ?? "Free";
            if (trough == null || need == null || food == "Free")
            {
                return trough == null || need == null ? null : new JObject { { "price", 0 }, { "currency", "Default" } };
            }
            int charges = (int)_state.Constant("feeding_trough_charge_gain_" + food.ToLowerInvariant());
            int basePrice = (int)need["base_price"];
            return food == "Premium"
                ? new JObject { { "price", (int)Math.Ceiling(basePrice / 250f) * charges * animals.Count }, { "currency", "Premium" } }
                : new JObject { { "price", basePrice * charges * animals.Count }, { "currency", "Default" } };
        }

        /// <summary>
        /// A cleaning place or a toy is charged (ChargeEnclosureObjectRequest): it holds the constant
        /// enclosure_object_charge_gain charges; it costs its template's charge_price.
        /// </summary>
        private JObject ChargeEnclosureObject(JObject data)
        {
            string needType;
            List<JObject> animals;
            var placed = ChargeableObject(data, out needType, out animals, "Cleaning", "Toy");
            if (placed == null)
            {
                return Failed("no cleaning place or toy " + data["instance_id"]);
            }
            placed["Charges"] = (int)_state.Constant("enclosure_object_charge_gain");
            return Done();
        }

        /// <summary>
        /// A charged object has met its need for the animals of its enclosure (when the client's need came due,
        /// EnclosureObjectUsedCommand): a charge is used, the need comes again its duration after, and the object
        /// keeps the need's XP for each animal, times its XP factor, plus its template's bonus_xp_factor percent of
        /// that (EnclosureObjectChargeModule.GetXp), until the player collects it.
        /// </summary>
        private JObject EnclosureObjectUsed(JObject data)
        {
            string needType;
            List<JObject> animals;
            var placed = ChargeableObject(data, out needType, out animals, "Feeding", "Cleaning", "Toy");
            var need = Need(AnimalTemplate(animals.FirstOrDefault()), needType ?? string.Empty);
            var enclosure = placed == null ? null : List(Kinds["Enclosure"]).OfType<JObject>().FirstOrDefault(e => (string)e["_id"] == (string)placed["enclosure_instance_id"]);
            if (placed == null || ((int?)placed["Charges"] ?? 0) <= 0 || need == null || enclosure == null)
            {
                return Failed("no charged object " + data["instance_id"] + " for animals in need");
            }
            int xp = Math.Max((int?)placed["xp_factor"] ?? 1, 1) * (int)need["xp"] * animals.Count;
            int bonus = (int?)EnclosureObjectTemplate(placed)["bonus_xp_factor"] ?? 0;
            placed["Xp"] = ((int?)placed["Xp"] ?? 0) + xp + (int)Math.Floor(xp * (bonus / 100f));
            placed["Charges"] = (int)placed["Charges"] - 1;
            enclosure[needType.ToLowerInvariant() + "_time"] = CommandTime(data) + (long)need["Duration"];
            return Done();
        }

        /// <summary>
        /// The XP an object kept is collected: the player's (CollectEnclosureObjectXpCommand).
        /// </summary>
        private JObject CollectEnclosureObjectXp(JObject data)
        {
            var placed = Find(Kinds["EnclosureObject"], data);
            if (placed == null || ((int?)placed["Xp"] ?? 0) <= 0)
            {
                return Failed("no XP kept by " + data["instance_id"]);
            }
            _state.User["current_xp"] = (long)_state.User["current_xp"] + (int)placed["Xp"];
            placed["Xp"] = 0;
            return Done();
        }

        /// <summary>
        /// A trigger's ActivateNeedAction: the need of the enclosures holding the animal comes due now, unless it is
        /// due already (the tutorial's).
        /// </summary>
        private void ActivateNeed(string animalId, string needType)
        {
            string key = (needType ?? string.Empty).ToLowerInvariant() + "_time";
            foreach (var enclosure in List(Kinds["Enclosure"]).OfType<JObject>().Where(e => (string)AnimalsIn((string)e["_id"]).FirstOrDefault()?["animal_id"] == animalId))
            {
                var due = enclosure[key];
                if (due == null || due.Type == JTokenType.Null || (long)due > _state.Clock())
                {
                    enclosure[key] = _state.Clock();
                }
            }
        }

        #endregion

        #region animals

        /// <summary>
        /// Places an animal of the warehouse (bred, or bought from the shop just before) into an enclosure of its
        /// type, if the enclosure holds only its kind and has room (space and mates) for it; a young one grows up
        /// after its time left, one bought grants its placement XP. The enclosure's needs come again their duration
        /// (of the animal's kind) after it is placed (CreateAnimalInEnclosureCommand resets them).
        /// </summary>
        private JObject CreateAnimalInEnclosure(JObject data)
        {
            var template = Prototype(Kinds["Animal"], (string)data["prototype_id"]);
            var enclosure = List(Kinds["Enclosure"]).OfType<JObject>().FirstOrDefault(e => (string)e["_id"] == (string)data["enclosure_instance_id"]);
            if (template == null || enclosure == null)
            {
                return Failed("no animal " + data["prototype_id"] + " or enclosure " + data["enclosure_instance_id"]);
            }
            var enclosureTemplate = Prototype(Kinds["Enclosure"], (string)enclosure["enclosure_id"]);
            var mates = AnimalsIn((string)enclosure["_id"]).ToList();
            if ((string)enclosureTemplate["Type"] != (string)template["allowed_enclosure_type"] || mates.Any(a => (string)a["animal_id"] != (string)template["_id"]))
            {
                return Failed("a " + template["_id"] + " does not live in " + enclosure["enclosure_id"] + " with " + string.Join(", ", mates.Select(a => a["animal_id"])));
            }
            if (mates.Count >= (int)template["max_mates"] || (int)enclosure["Space"] - mates.Count * (int)template["needed_space"] < (int)template["needed_space"])
            {
                return Failed("enclosure " + enclosure["_id"] + " is full");
            }

            var products = _state.Template("products", "getProducts");
            var builds = products == null ? Enumerable.Empty<string>() : products.SelectTokens("$..[?(@.construction_info.object_id == '" + (string)template["_id"] + "')]").Select(p => (string)p["_id"]);
            var stock = Warehouse.OfType<JObject>().Where(p => (int)p["count"] > 0).ToList();
            var product = stock.FirstOrDefault(p => (string)p["_id"] == (string)data["user_product_id"]) ?? stock.FirstOrDefault(p => builds.Contains((string)p["product_id"]));
            var info = product == null ? null : product["info"];
            string id = (string)data["forced_id"] ?? _state.NewId();
            var animal = new JObject
            {
                { "_id", id },
                { "animal_id", template["_id"] },
                { "cell_x", data["cell_x"] },
                { "cell_y", data["cell_y"] },
                { "cell_z", data["cell_z"] ?? 0 },
                { "rotation", data["rotation"] ?? 0 },
                { "scale", data["scale"] ?? 1 },
                { "enclosure_instance_id", enclosure["_id"] },
                { "Gender", data["gender"] ?? "Male" },
                { "Level", info == null || (int?)info["Level"] > 0 != true ? 1 : (int)info["Level"] },
                { "adult_reward_granted", info == null || (bool?)info["is_baby"] != true }
            };
            if (info != null && (bool?)info["is_baby"] == true)
            {
                long left = (long?)info["adult_time_left"] ?? 0;
                animal["adult_time"] = _state.Clock() + (left > 0 ? left : (long)template["grow_duration"]);
            }
            if (product != null)
            {
                product["count"] = (int)product["count"] - 1;
            }
            if (product != null && ((int?)product["xp_count"] ?? 0) > 0)
            {
                // one bought and not yet placed grants its placement XP (CreateEntityFromInventoryCommand); taken
                // out, xp_count falls to the count left (WarehouseManager.InternalRemoveProduct)
                product["xp_count"] = Math.Min((int)product["xp_count"], (int)product["count"]);
                var bought = products?.SelectTokens("$..[?(@._id == '" + (string)product["product_id"] + "')]").FirstOrDefault();
                _state.User["current_xp"] = (long)_state.User["current_xp"] + ((long?)bought?["construction_info"]?["placement_xp"] ?? 0);
            }
            foreach (var need in (template["needs_info"] as JArray ?? new JArray()).OfType<JObject>())
            {
                enclosure[((string)need["need_type"]).ToLowerInvariant() + "_time"] = CommandTime(data) + (long)need["Duration"];
            }
            List(Kinds["Animal"]).Add(animal);
            return Done(null, id);
        }

        private JObject ChangeAnimalGender(JObject data)
        {
            var animal = Animal((string)data["id"]);
            if (animal == null)
            {
                return Failed("no animal " + data["id"]);
            }
            animal["Gender"] = (string)animal["Gender"] == "Male" ? "Female" : "Male";
            return Done();
        }

        private JObject GrowAnimal(JObject data)
        {
            var animal = Animal((string)data["id"]);
            if (animal == null || animal["adult_time"] == null || animal["adult_time"].Type == JTokenType.Null)
            {
                return Failed("no young animal " + data["id"]);
            }
            if ((long)animal["adult_time"] > _state.Clock() + 60)
            {
                return Failed("animal " + data["id"] + " grows up at " + animal["adult_time"]);
            }
            animal.Remove("adult_time");
            return Done();
        }

        /// <summary>
        /// The reward of an animal grown up: its popularity and level in XP (CollectAnimalGrownRewardCommand).
        /// </summary>
        private JObject CollectAnimalGrownReward(JObject data)
        {
            var animal = Animal((string)data["id"]);
            if (animal == null || (bool?)animal["adult_reward_granted"] == true || animal["adult_time"] != null)
            {
                return Failed("no reward for animal " + data["id"]);
            }
            var template = AnimalTemplate(animal);
            int reward = (int)Math.Floor((int)template["Popularity"] * _state.Constant("animal_growth_popularity_xp_factor")
                + (int)animal["Level"] * _state.Constant("animal_growth_level_xp_factor"));
            _state.User["current_xp"] = (long)_state.User["current_xp"] + reward;
            animal["adult_reward_granted"] = true;
            return Done();
        }

        /// <summary>
        /// Animals of the warehouse are set free for XP: the placement XP of their product, more for a higher
        /// level (FreeAnimalCommand.CalcFreeXp).
        /// </summary>
        private JObject FreeAnimal(JObject data)
        {
            int amount = (int)data["amount"];
            var product = Warehouse.OfType<JObject>().FirstOrDefault(p => (string)p["_id"] == (string)data["user_product_id"])
                ?? Warehouse.OfType<JObject>().FirstOrDefault(p => (string)p["product_id"] == (string)data["id"]);
            if (product == null || (int)product["count"] < amount)
            {
                return Failed("not " + amount + " of " + data["id"] + " in the warehouse");
            }
            var products = _state.Template("products", "getProducts");
            var template = products == null ? null : products.SelectTokens("$..[?(@._id == '" + (string)product["product_id"] + "')]").FirstOrDefault();
            int placementXp = template == null || template["construction_info"] == null ? 0 : (int?)template["construction_info"]["placement_xp"] ?? 0;
            var info = product["info"];
            int level = info == null || (int?)info["Level"] > 0 != true ? 1 : (int)info["Level"];
            int baseXp = (int)Math.Floor(placementXp * _state.Constant("animal_free_xp_factor"));
            int xp = (int)Math.Round(baseXp + baseXp * ((level - 1) * _state.Constant("animal_level_free_xp_factor") / 100), MidpointRounding.ToEven);

            product["count"] = (int)product["count"] - amount;
            product["xp_count"] = Math.Min((int?)product["xp_count"] ?? 0, (int)product["count"]);
            _state.User["current_xp"] = (long)_state.User["current_xp"] + xp * amount;
            return Done();
        }

        #endregion

        #region breeding

        private JArray BreedingSlots
        {
            get
            {
                if (_state.User["breeding_slots"] == null)
                {
                    _state.User["breeding_slots"] = new JArray();
                }
                return (JArray)_state.User["breeding_slots"];
            }
        }

        private JObject Slot(JObject data)
        {
            return BreedingSlots.OfType<JObject>().FirstOrDefault(s => (string)s["_id"] == (string)data["slot_id"]);
        }

        private JObject SlotTemplate(string id)
        {
            var templates = _state.Template("breeding", "getSlots") as JArray;
            return templates == null ? null : templates.OfType<JObject>().FirstOrDefault(t => (string)t["_id"] == id);
        }

        private JObject WithBreeding(JObject data, Action<JObject, JObject> change)
        {
            var slot = Slot(data);
            var breeding = slot == null ? null : slot["current_breeding"] as JObject;
            if (breeding == null)
            {
                return Failed("no breeding in slot " + data["slot_id"]);
            }
            change(slot, breeding);
            return Done();
        }

        /// <summary>
        /// A slot of the slot templates the player has not yet is unlocked (the client names its id).
        /// </summary>
        private JObject UnlockBreedingSlot(JObject data)
        {
            string templateId = (string)data["template_id"];
            if (SlotTemplate(templateId) == null || BreedingSlots.Any(s => (string)s["template_id"] == templateId))
            {
                return Failed("no locked breeding slot " + templateId);
            }
            BreedingSlots.Add(new JObject { { "_id", data["slot_id"] }, { "template_id", templateId }, { "Locked", false } });
            return Done();
        }

        /// <summary>
        /// A free slot breeds an adult male and female of one enclosure until the male's breeding duration has passed
        /// (from when the client started it); its number (breeding_info) is drawn from the player's stream, as the
        /// client's StartBreedingRequest draws it.
        /// </summary>
        private JObject StartBreeding(JObject data)
        {
            var slot = Slot(data);
            var male = Animal((string)data["male_id"]);
            var female = Animal((string)data["female_id"]);
            if (slot == null || (bool?)slot["Locked"] == true || (slot["current_breeding"] != null && slot["current_breeding"].Type != JTokenType.Null)
                || (slot["cleaning_time"] != null && (long)slot["cleaning_time"] > _state.Clock()))
            {
                return Failed("breeding slot " + data["slot_id"] + " is not free");
            }
            Func<JObject, string, bool> adult = (a, gender) => a != null && (string)a["Gender"] == gender && a["adult_time"] == null
                && (string)a["enclosure_instance_id"] == (string)data["enclosure_id"];
            if (!adult(male, "Male") || !adult(female, "Female") || (string)male["animal_id"] != (string)female["animal_id"])
            {
                return Failed("no adult pair " + data["male_id"] + ", " + data["female_id"] + " in " + data["enclosure_id"]);
            }
            slot["current_breeding"] = new JObject
            {
                { "breeding_time", CommandTime(data) + (long)AnimalTemplate(male)["breeding_duration"] },
                { "enclosure_id", data["enclosure_id"] },
                { "male_id", male["_id"] },
                { "female_id", female["_id"] },
                { "breeding_info", _state.Draw(101) },
                { "default_fodder_used", false },
                { "used_premium_fodder_amount", 0 }
            };
            return Done();
        }

        private JObject UseBreedingFodder(JObject data)
        {
            return WithBreeding(data, (slot, breeding) =>
            {
                if ((bool?)data["premium"] == true)
                {
                    breeding["used_premium_fodder_amount"] = (int)breeding["used_premium_fodder_amount"] + 1;
                }
                else
                {
                    breeding["default_fodder_used"] = true;
                }
            });
        }

        /// <summary>
        /// Fodder costs the animal's default fodder price, or its premium fodder price doubled for each premium
        /// fodder already given (UseBreedingFodderRequest).
        /// </summary>
        private JToken FodderPrice(JObject data)
        {
            var slot = Slot(data);
            var breeding = slot == null ? null : slot["current_breeding"] as JObject;
            var template = breeding == null ? null : AnimalTemplate(Animal((string)breeding["male_id"]));
            if (template == null)
            {
                return null;
            }
            if ((bool?)data["premium"] != true)
            {
                return new JObject { { "price", template["default_fodder_price"] }, { "currency", "Default" } };
            }
            int given = (int)breeding["used_premium_fodder_amount"];
            return new JObject { { "price", (int)template["premium_fodder_price"] * (int)Math.Pow(2, given) }, { "currency", "Premium" } };
        }

        /// <summary>
        /// Accelerating costs the buy option accelerate_breeding_base for each hour (begun) left when the client
        /// accelerated (AccelerateBreedingRequest reckons it then; the batch comes up to 15 s later).
        /// </summary>
        private JToken BreedingAccelerationPrice(JObject data)
        {
            var slot = Slot(data);
            var breeding = slot == null ? null : slot["current_breeding"] as JObject;
            var option = BuyOptionPrice("accelerate_breeding_base");
            if (breeding == null || option == null)
            {
                return null;
            }
            long left = (long)breeding["breeding_time"] - CommandTime(data);
            int hours = (int)Math.Ceiling(Math.Max(0, left) / 3600f);
            return new JObject { { "price", (int)option["price"] * hours }, { "currency", option["currency"] } };
        }

        /// <summary>
        /// The breeding is over (when the client ended it): the parents rest for their breeding cooldown, and so does
        /// the slot.
        /// </summary>
        private void EndBreeding(JObject slot, JObject breeding, JObject template, JObject data)
        {
            long cooldown = CommandTime(data) + (long)template["breeding_cooldown"];
            foreach (var parent in new[] { Animal((string)breeding["male_id"]), Animal((string)breeding["female_id"]) }.Where(a => a != null))
            {
                parent["breeding_cooldown"] = cooldown;
            }
            slot["cleaning_time"] = cooldown;
            slot["current_breeding"] = null;
        }

        /// <summary>
        /// A young animal of the pair's kind is born into the warehouse (the client names its product's id), a
        /// level above its parents' mean; the client then places it into the enclosure.
        /// </summary>
        private JObject BreedingSucceeded(JObject data)
        {
            var slot = Slot(data);
            var breeding = slot == null ? null : slot["current_breeding"] as JObject;
            if (breeding == null || (long)breeding["breeding_time"] > _state.Clock() + 60)
            {
                return Failed("no finished breeding in slot " + data["slot_id"]);
            }
            var male = Animal((string)breeding["male_id"]);
            var female = Animal((string)breeding["female_id"]);
            var template = AnimalTemplate(male);
            int level = Math.Min((int)Math.Floor(((int)male["Level"] + (int)female["Level"]) / 2f) + 1, (int)_state.Constant("max_animal_level"));
            var products = _state.Template("products", "getProducts");
            var product = products == null ? null : products.SelectTokens("$..[?(@.construction_info.object_id == '" + (string)template["_id"] + "')]").FirstOrDefault();
            Warehouse.Add(new JObject
            {
                { "_id", data["user_product_id"] ?? _state.NewId() },
                { "product_id", product == null ? template["_id"] : product["_id"] },
                { "count", 1 },
                { "last_updated", _state.Clock() },
                { "info", new JObject { { "type", "AnimalUserProductInfo" }, { "is_baby", true }, { "Level", level } } }
            });
            EndBreeding(slot, breeding, template, data);
            return Done();
        }

        private JObject BreedingFailed(JObject data)
        {
            var slot = Slot(data);
            var breeding = slot == null ? null : slot["current_breeding"] as JObject;
            if (breeding == null)
            {
                return Failed("no breeding in slot " + data["slot_id"]);
            }
            EndBreeding(slot, breeding, AnimalTemplate(Animal((string)breeding["male_id"])), data);
            _state.User["current_xp"] = (long)_state.User["current_xp"] + 100;
            return Done();
        }

        /// <summary>
        /// A parent resting after a breeding is refreshed: it may breed again from when the client refreshed it; its
        /// price is the buy option's for each hour (begun) of its rest left then (RefreshAnimalRequest).
        /// </summary>
        private JObject RefreshAnimal(JObject data)
        {
            var animal = Animal((string)data["animal_id"]);
            if (animal == null)
            {
                return Failed("no animal " + data["animal_id"]);
            }
            animal["breeding_cooldown"] = CommandTime(data);
            return Done();
        }

        /// <summary>
        /// A slot resting after a breeding is cleaned at once: it may breed again from when the client cleaned it; its
        /// price is the buy option's for each hour (begun) of its rest left then (RefreshBreedingSlotRequest).
        /// </summary>
        private JObject RefreshBreedingSlot(JObject data)
        {
            var slot = Slot(data);
            if (slot == null || (slot["current_breeding"] != null && slot["current_breeding"].Type != JTokenType.Null) || slot["cleaning_time"] == null)
            {
                return Failed("no breeding slot " + data["slot_id"] + " resting");
            }
            slot["cleaning_time"] = CommandTime(data);
            return Done();
        }

        #endregion
    }
}
