/*
 * Backend notification record with its id read from the "_id" field, a numeric type that selects a
 * handler, and raw parameters.
 */
using Newtonsoft.Json.Linq;
using GalsaNia.Quatatia.Modules.Mongo;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Notifications.DataTransfer
{
	public class VOBackendNotification
	{
        [JsonProperty("_id")]
		public MongoId Id { get; set; }

		public int Type { get; set; }

        public JToken Params { get; set; }
	}
}
