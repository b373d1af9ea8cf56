/*
 * One entry of friend news. The invite id is mapped from JSON invite_id, and FriendNewsReceived
 * reads Received and Collected to decide which fetch commands to send.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Mongo;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Friends.Points {
    public class PointsToFetch {
        [JsonProperty("invite_id")]
        public MongoId InviteId { get; set; }
        
        public int Received { get; set; }
        
        public int Collected { get; set; }
    }
}
