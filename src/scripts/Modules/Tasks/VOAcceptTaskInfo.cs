/*
 * JSON data for accepting a task: the actions to run, from "actions", and the id of the dialogue,
 * from "dialogue_id".
 */
using System;
using GalsaNia.Quatatia.Modules.Cache;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Tasks
{
	[Serializable]
	public class VOAcceptTaskInfo
	{
		public VOAcceptTaskInfo(){ }

		[JsonProperty("actions")]
		public VOAction[] Actions { get; set; }

	    [JsonProperty("dialogue_id")]
	    public MongoId DialogueId { get; set; }
	}
}
