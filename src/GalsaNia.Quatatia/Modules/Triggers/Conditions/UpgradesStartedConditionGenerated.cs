/*
 * Generation settings for UpgradesStartedCondition, read from JSON as min_amount and max_amount.
 * Both default to 1 when the JSON leaves them out, because the constructor sets them before
 * deserialisation.
 */
using GalsaNia.Quatatia.Modules.Triggers.Conditions.Generation;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    [ConditionGenerator(typeof(UpgradesStartedCondition))]
    public class UpgradesStartedConditionGenerated : VOGeneratableCondition
    {
        public UpgradesStartedConditionGenerated()
        {
            MinAmount = 1;
            MaxAmount = 1;
        }

        [JsonProperty("min_amount")]
        public int MinAmount { get; set; }

        [JsonProperty("max_amount")]
        public int MaxAmount { get; set; }
    }
}
