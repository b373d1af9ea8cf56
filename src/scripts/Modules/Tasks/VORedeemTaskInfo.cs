/*
 * JSON data for redeeming a task. It has the same shape as the accept info: the actions under
 * "actions" and a dialogue id under "dialogue_id".
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Modules.Cache;

namespace GalsaNia.Quatatia.Modules.Tasks
{
	[Serializable]
	public class VORedeemTaskInfo
	{
		public VORedeemTaskInfo(){ }

		[JsonProperty("actions")]
		public VOAction[] Actions { get; set; }

	    [JsonProperty("dialogue_id")]
	    public MongoId DialogueId { get; set; }
    }
}
