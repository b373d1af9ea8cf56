/*
 * One rarity tier of a booster template: a product rarity, its float Chance and a FixedAmount read
 * from JSON "fixed_amount".
 */
using Newtonsoft.Json;
using GalsaNia.Quatatia.Modules.Items.Products;

namespace GalsaNia.Quatatia.Modules.Booster
{
    [System.Serializable]
    public class VOBoosterRarity: IBoosterRarity
    {
        public ProductRarity Rarity { get; set; }
        public float Chance { get; set; }

        [JsonProperty("fixed_amount")]
        public int FixedAmount { get; set; }
    }
}
