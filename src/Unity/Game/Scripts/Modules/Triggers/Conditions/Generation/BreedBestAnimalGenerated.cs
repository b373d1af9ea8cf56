/*
 * Data for generating AnimalsBredCondition tasks, as the ConditionGenerator attribute declares.
 * MinAmount and MaxAmount are read from the min_amount and max_amount JSON fields.
 */
using GalsaNia.Quatatia.Modules.Cache;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Triggers.Conditions.Generation;
using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    [ConditionGenerator(typeof(AnimalsBredCondition))]
    public class BreedBestAnimalGenerated : VOGeneratableCondition
    {
        [JsonProperty("min_amount")]
        public int MinAmount { get; set; }

        [JsonProperty("max_amount")]
        public int MaxAmount { get; set; }
    }
}
