/*
 * Holds the animal-specific state of a user product, including its JSON-mapped fields. It raises
 * the sell price by level and adds the animal fields to the base match check.
 */
using Newtonsoft.Json;
using UnityEngine;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Items.Products;

namespace GalsaNia.Quatatia.Modules.Items.Products.UserProductInfo
{
    public class AnimalUserProductInfo : BaseUserProductInfo
    {
        [JsonProperty("is_baby")]
        public bool IsBaby { get; set; }
        /// <summary>
        /// Unlike the other properties, this one carries no JsonProperty name.
        /// </summary>
        public int Level { get; set; }
        [JsonProperty("adult_time_left")]
        public long AdultTimeLeft { get; set; }
        [JsonProperty("breeding_cooldown_left")]
        public long BreedingCooldownLeft { get; set; }


        public override uint GetModifiedSellPrice(uint price)
        {
            uint bonus = 0;

            if(Level > 0)
            {
                float timeFactor = Const.Get("animal_level_sell_factor")/100f;
                // The bonus is (Level - 1) times the price times the configured percentage.
                // Example: Level 3, price 100 and a constant of 20 give round(2 × 100 × 0.2) = 40,
                // for a price of 140. Level 1 adds nothing.
                bonus = (uint)Mathf.RoundToInt((Level - 1) * (long)price * timeFactor);
            }

            return price + bonus;
        }

        public override bool Matches(IUserProductInfo other)
        {
            if(!base.Matches(other))
            {
                return false;
            }

            AnimalUserProductInfo aO = other as AnimalUserProductInfo;
            // Two infos match only when the base check passes and all four animal fields are
            // equal.
            return aO.IsBaby == IsBaby
                && aO.Level == Level
                && aO.AdultTimeLeft == AdultTimeLeft
                && aO.BreedingCooldownLeft == BreedingCooldownLeft;
        }
    }
}
