/*
 * Level definition read from JSON: the level number, the total XP at which it is reached, and the
 * actions tied to it.
 */
using System;
using System.Collections.Generic;

using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Triggers.Actions;

using Newtonsoft.Json;

namespace GalsaNia.Quatatia.User.Level
{
	[Serializable]
	public class VOLevelTemplate
	{
		[JsonProperty("_id")]
		public MongoId Id { get; set; }

		[JsonProperty("level")]
		public int Level { get; set; }
		[JsonProperty("needed_xp")]
		public long NeededXp { get; set; }

		[JsonProperty("actions")]
		public List<IAction> Actions { get; set; }
	}
}
