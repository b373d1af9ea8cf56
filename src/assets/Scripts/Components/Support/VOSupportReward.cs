/*
 * Json.NET value object for a support reward: its id from "_id" and its actions from "actions";
 * Time has no attribute, so it is matched by property name.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Triggers;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using GalsaNia.Quatatia.Park.Simulation;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Support
{
	public class VOSupportReward
	{
		[JsonProperty("_id")]
		public MongoId Id { get; set; }

		public DateTime Time { get; set; }

		[JsonProperty("actions")]
		public List<VOAction> Actions { get; set; }
		
	}
}
