/*
 * Data object for a task template, read from JSON through Newtonsoft property names. It holds the
 * accept and redeem info, an id, the raw conditions, a time span in minutes, a task type and a
 * provider.
 */
using System;
using System.ComponentModel;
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
	public class VOTaskTemplate : ITaskTemplate
	{
		public VOTaskTemplate(){ }
		
		[JsonProperty("accept_info")]
		public VOAcceptTaskInfo AcceptInfo { get; set; }

		[JsonProperty("redeem_info")]
		public VORedeemTaskInfo RedeemInfo { get; set; }
	
		[JsonProperty("_id")]
		public MongoId Id { get; set; }

		/// <summary>
		/// Conditions stay as raw JSON tokens, and nothing in this class turns them into condition
		/// objects.
		/// </summary>
		[JsonProperty("conditions")]
		public JArray Conditions { get; set; }

		[JsonProperty("time_span_minutes")]
        [Description("Can only be used on challenge quests.")]
	    public int TimeSpanMinutes { get; set; }

        [JsonProperty("task_type")]
        public TaskType TaskType { get; set; }

        [JsonProperty("provider")]
        public TaskProvider Provider { get; set; }
	}
}
