/*
 * Configuration for generating EnclosureExtendedCondition tasks, holding a min_amount and
 * max_amount range read from JSON.
 */
using GalsaNia.Quatatia.Modules.Triggers.Conditions.Generation;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
	[ConditionGenerator(typeof(EnclosureExtendedCondition))]
    public class EnclosuresExtendedConditionGenerated : VOGeneratableCondition
	{
		[JsonProperty("min_amount")]
		public int MinAmount { get;set; }

		[JsonProperty("max_amount")]
		public int MaxAmount { get;set; }
	}
}
