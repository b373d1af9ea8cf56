/*
 * JSON data objects for friend gifts. One describes a list of products a friend sent, keyed by
 * invite. The other describes a pending gift choice with its offered product ids.
 */
using GalsaNia.Quatatia.Modules.Mongo;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Friends.FriendGifts
{
    public class VOFriendGiftList
    {
        [JsonProperty("invite_id")]
        public MongoId InviteId { get; set; }

        [JsonProperty("user_name")]
        public MongoId UserName { get; set; }

        [JsonProperty("product_ids")]
        public string[] ProductIds { get; set; }

        [JsonProperty("user_product_ids")]
        public MongoId[] UserProductIds { get; set; }


    }

    public class VOFriendGiftSelection
    {
        [JsonProperty("_id")]
        public MongoId Id { get; set; }
        [JsonProperty("product_ids")]
        public string[] ProductIds { get; set; }
        /// <summary>
        /// Level has no JsonProperty, so Newtonsoft maps it by its own property name.
        /// </summary>
        public int Level { get; set; }
    }
}
