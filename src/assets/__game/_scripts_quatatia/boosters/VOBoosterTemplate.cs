/*
 * Describes a purchasable booster type deserialized from JSON: base price, rarity tiers and
 * boosted items. The explicit interface members expose the concrete arrays through the
 * IBoosterTemplate contract. Every display string is built from the Mongo id: localization keys
 * "booster_<id>_name", "_description" and "_description_content", and sprite names "icon_<id>" and
 * "icon_<id>_small". GetPrice turns the base price into the amount charged at a given player
 * level.
 */
using Newtonsoft.Json;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Convertibles;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Booster
{
    [System.Serializable]
    public class VOBoosterTemplate : IBoosterTemplate
    {
        [JsonProperty("_id")]
        public MongoId Id { get; set; }

        [JsonProperty("base_price")]
        public VOPrice BasePrice { get; set; }

        public VOBoosterRarity[] Rarities { get; set; }

        public VOBoostedItem[] Boosted { get; set; }

        IPrice IBoosterTemplate.BasePrice
        {
            get { return BasePrice; }
        }

        IBoostedItem[] IBoosterTemplate.Boosted
        {
            get
            {
                return Boosted;
            }
        }

        IBoosterRarity[] IBoosterTemplate.Rarities
        {
            get
            {
                return Rarities;
            }
        }

        /// <summary>
        /// Each translation getter looks its key up again on every read, so a language change shows
        /// up without reloading the template.
        /// </summary>
        public string ContentDescriptionTranslation
        {
            get
            {
                return Loca.Get("booster_" + (string)Id + "_description_content");
            }
        }

        public string DescriptionTranslation
        {
            get
            {
                return Loca.Get("booster_" + (string)Id + "_description");
            }
        }

        public string NameTranslation
        {
            get
            {
                return Loca.Get("booster_" + (string)Id + "_name");
            }
        }

        public string Icon
        {
            get
            {
                return "icon_" + (string)Id;
            }
        }

        public string IconSmall
        {
            get
            {
                return "icon_" + (string)Id + "_small";
            }
        }

        /// <summary>
        /// Premium prices are fixed. Any other currency scales linearly with level and is returned
        /// in the default currency. For example, a base amount of 50 at level 3 gives 150, and
        /// level 0 gives 0. Callers pass the current user level.
        /// </summary>
        public IBasePrice GetPrice(int level)
        {
            if (this.BasePrice.Currency == Currency.Premium)
            {
                return this.BasePrice;
            }

            // The level is cast to uint so that it can multiply the unsigned Amount.
            return new VOPrice(this.BasePrice.Amount * (uint)level, Currency.Default);
        }
    }
}
