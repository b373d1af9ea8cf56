/*
 * Deserialization target for a friend news reply. It holds the points to fetch, the current invite
 * count, the ids of friends with messages and the received gift lists. The snake_case JSON keys
 * are mapped onto the properties. Points has no JsonProperty, so it binds by its own name.
 */
using Newtonsoft.Json;
using GalsaNia.Quatatia.Modules.Friends.Points;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Friends.FriendGifts;

namespace GalsaNia.Quatatia.Modules.Friends.Backend {
    public class GetFriendNewsResponse {

        public GetFriendNewsResponse() {
        }

        public List<PointsToFetch> Points { get; set; }
        
        [JsonProperty("current_invites")]
        public int CurrentInvites { get; set; }

        [JsonProperty("friends_with_messages")]
        public List<MongoId> FriendsWithMessages { get; set; }

        [JsonProperty("received_gifts")]
        public VOFriendGiftList[] ReceivedGifts { get; set; }
    }
}
