/*
 * Generator-side counterpart of BoosterOpenedCondition, linked by ConditionGenerator. It holds a
 * booster template id plus min_amount and max_amount bounds read from JSON.
 */
using System.ComponentModel;
using Newtonsoft.Json;
using GalsaNia.Quatatia.Modules.Triggers.Conditions.Generation;
using GalsaNia.WonderlandEditor;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
	[ConditionGenerator(typeof(BoosterOpenedCondition))]
	public class BoosterOpenedConditionGenerated : VOGeneratableCondition
	{
        [JsonProperty("booster_template")]
        [ExcelField("booster", "identifier")]
        [TypeConverter(typeof(ExcelFieldConverter))]
        public string BoosterTemplateId { get; set; }

        [JsonProperty("min_amount")]
		public int MinAmount { get; set; }

		[JsonProperty("max_amount")]
		public int MaxAmount { get; set; }
	}
}
