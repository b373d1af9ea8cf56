/*
 * Holds an avatar's look: a gender and one id per slot for hair, headdress, upper and lower
 * clothing, shoes and skin. The Newtonsoft attributes map each id to a snake_case JSON key. Gender
 * has no attribute and uses its property name.
 */
using GalsaNia.Quatatia.Modules.Animals.Park;
using Newtonsoft.Json;


namespace GalsaNia.Quatatia.Modules.Avatar
{
    public class VOAvatar
    {
        public Gender Gender { get; set; }
        [JsonProperty("hair_id")] 
        public string HairId { get; set; }
        [JsonProperty("headdress_id")]
        public string HeaddressId { get; set; }
        [JsonProperty("upper_cloth_id")]
        public string UpperClothId { get; set; }
        [JsonProperty("lower_cloth_id")]
        public string LowerClothId { get; set; }
        [JsonProperty("shoe_id")]
        public string ShoeId { get; set; }
        [JsonProperty("skin_id")]
        public string SkinId { get; set; }
    }
}
