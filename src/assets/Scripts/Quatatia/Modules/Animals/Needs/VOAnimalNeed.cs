/*
 * Holds one need from an animal template, read from JSON, with helpers for the need's icon key and
 * the XP gained per food type. Properties without JsonProperty names bind by Newtonsoft's default
 * property-name matching.
 */
using System;
using GalsaNia.Quatatia.Park;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Animals.Needs
{
    [Serializable]
    public class VOAnimalNeed
    {
    	public VOAnimalNeed()
    	{
    	}

    	[JsonProperty("need_type")]
        public NeedType NeedType { get; set; }
        
		public int Probability{ get; set; }
		
		public int Duration{ get; set; }

        [JsonProperty("base_price")]
        public int BasePrice{ get; set; }

        [JsonProperty("xp")]
        public int Xp{ get; set; }

        [JsonProperty("toy_id")]
        public string ToyIdentifier { get; set; }

        /// <summary>
        /// NeedType.Food gives "icon_need_food".
        /// </summary>
        public static string GetIcon(NeedType needType)
        {
            return "icon_need_" + needType.ToString().ToLower();
        }

        public static string GetIcon(VOAnimalNeed need)
        {
            return GetIcon(need.NeedType);
        }

        /// <summary>
        /// Free food and any unlisted type give Xp. Normal food gives twice that and premium three
        /// times.
        /// </summary>
        public int GetXpGain(FoodType foodType)
        {
            int xpGain = Xp;
            if (foodType == FoodType.Normal)
            {
                xpGain += Xp;
            }
            else if (foodType == FoodType.Premium)
            {
                xpGain += Xp*2;
            }

            return xpGain;
        }
    }
}
