/*
 * Generation settings tied to ProductCompletedCondition through the ConditionGenerator attribute.
 * Its only setting is the missing-parts threshold, read from "product_part_threshold" with a
 * declared default of 2.
 */
using GalsaNia.Quatatia.Modules.Triggers.Conditions;
using GalsaNia.Quatatia.Modules.Triggers.Conditions.Generation;
using Newtonsoft.Json;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Services;
using System.ComponentModel;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    [ConditionGenerator(typeof(ProductCompletedCondition))]
    public class ProductCompletedConditionGenerated : VOGeneratableCondition
    {
        [JsonProperty("product_part_threshold"), DefaultValue(2), Description("Any product that has equal or less parts missing than this value will fulfill the condition.")]
        public int MissingPartsThreshold { get; set; }
    }
}
