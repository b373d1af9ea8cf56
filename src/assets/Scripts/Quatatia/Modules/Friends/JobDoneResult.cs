/*
 * Job done reply: the points granted and an invite id, read from the granted_points and invite_id
 * JSON keys.
 */
using Newtonsoft.Json;
using GalsaNia.Quatatia.Modules.Mongo;

namespace GalsaNia.Quatatia.Modules.Friends {
	public class JobDoneResult {
        
		public JobDoneResult() {
		}

        [JsonProperty("granted_points")]
        public int GrantedPoints { get; set; }

        [JsonProperty("invite_id")]
        public MongoId InviteId { get; set; }
	}
}
