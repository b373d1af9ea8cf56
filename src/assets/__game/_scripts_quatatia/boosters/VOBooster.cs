/*
 * Holds one owned booster deserialized from JSON: id, template id, level and items. Opened and
 * Items have no JsonProperty, so they match by property name. Redeemed and ServerResponded are
 * client-only flags.
 */
using Newtonsoft.Json;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Mongo;

namespace GalsaNia.Quatatia.Modules.Booster
{
    public class VOBooster: IBooster
    {
        [JsonProperty("_id")]
        public MongoId Id { get; set; }

        [JsonProperty("template_id")]
        public MongoId TemplateId { get; set; }

        [JsonProperty("level")]
        public int UserLevel { get; set; }


        public bool Opened { get; set; }

        public VOBoosterItem[] Items { get; set; }

        /// <summary>
        /// Array covariance lets the VOBoosterItem array be returned as IBoosterItem[] without
        /// building a new array.
        /// </summary>
        IBoosterItem[] IBooster.Items
        {
            get { return Items; }
        }

        [JsonIgnore]
        public bool Redeemed { get; set; }

        [JsonIgnore]
        public bool ServerResponded { get; set; }
    }
}
