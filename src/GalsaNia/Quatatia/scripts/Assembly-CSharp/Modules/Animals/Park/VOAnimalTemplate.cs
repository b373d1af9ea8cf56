/*
 * Holds a species' static configuration, read from JSON with the snake_case names given in its
 * attributes: space, mates, enclosure type, needs, food, growth, breeding timings and prices,
 * fodder prices and the required lair level. Popularity has no attribute, so it uses the
 * serializer's default name.
 */
namespace GalsaNia.Quatatia.Modules.Animals.Park
{
    using GalsaNia.Quatatia.Modules.Animals.Needs;
    using GalsaNia.Quatatia.Modules.Enclosures;
    using GalsaNia.Quatatia.Payment;
    using GalsaNia.Quatatia.ValueObjects;
    using Newtonsoft.Json;
    using System;

    [Serializable]
    public class VOAnimalTemplate : VOParkObjectTemplate
    {
        [JsonProperty("needed_space")]
        public int NeededSpace { get; set; }

        [JsonProperty("max_mates")]
        public int MaxMates { get; set; }

        [JsonProperty("allowed_enclosure_type")]
        public EnclosureType AllowedEnclosureType { get; set; }

        /// <summary>
        /// Each entry pairs a need type with its XP; AnimalDataProvider.GetXpByNeedType reads the
        /// XP of the first entry that matches.
        /// </summary>
        [JsonProperty("needs_info")]
        public VOAnimalNeed[] Needs { get; set; }

        /// <summary>
        /// Feeds the XP shown in the grown popup, together with a constant factor.
        /// </summary>
        public int Popularity { get; set; }

        [JsonProperty("food_type")]
        public AnimalFoodType FoodType { get; set; }

        [JsonProperty("grow_duration")]
        public int GrowDuration { get; set; }

        [JsonProperty("breeding_chance")]
        public int BreedingChance { get; set; }

        [JsonProperty("breeding_duration")]
        public int BreedingDuration { get; set; }

        [JsonProperty("breeding_price")]
        public IBasePrice BreedingPrice { get; set; }

        [JsonProperty("breeding_cooldown")]
        public int BreedingCooldown { get; set; }

        [JsonProperty("default_fodder_price")]
        public uint DefaultFodderPrice { get; set; }

        [JsonProperty("premium_fodder_price")]
        public uint PremiumFodderPrice { get; set; }

        [JsonProperty("required_lair_level")]
        public int RequiredLairLevel { get; set; }
    }
}
