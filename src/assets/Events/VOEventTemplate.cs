/*
 * Base for event definitions read from Json, holding an id, start, end and remove times, and the
 * event's shop items. Each subclass supplies the icon.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Mongo;
using Newtonsoft.Json;
using System.ComponentModel;
using UnityEngine;


namespace GalsaNia.Quatatia.Modules.Events
{
    /// <summary>
    /// Server-side database file, used to define an event.
    /// </summary>
    public abstract class VOEventTemplate : IEventTemplate
    {
        // Constructor:

        protected VOEventTemplate()
        {

        }
        
        // Public Methods:

        [JsonProperty("_id")]
        public MongoId Id { get; set; }

        [JsonProperty("start_date")]
        public EpochTime StartDate { get; set; }

        [JsonProperty("end_date")]
        public EpochTime EndDate { get; set; }

        [JsonProperty("remove_date")]
        public EpochTime RemoveDate { get; set; }

        [JsonProperty("event_shop_items")]
        public List<VOEventShopItem> EventShopItems { get; set; }

        /// <summary>
        /// Exposes the same list to the shop window as an IEnumerable. It is null when the Json has
        /// no event_shop_items.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<VOEventShopItem> ShopItems
        {
            get
            {
                return EventShopItems;
            }
        }

        /// <summary>
        /// Writes the concrete subclass name into Json, so a subclass named X is written with type
        /// X. There is no setter, and Browsable(false) hides it from property grids.
        /// </summary>
        [JsonProperty("type")]
        [Browsable(false)]
        public string Type
        {
            get { return GetType().Name; }
        }

        public abstract Sprite GetIcon();
    }
}
