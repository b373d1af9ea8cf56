/*
 * JSON-mapped template describing a task that can be generated, read with Newtonsoft property
 * names. It groups selection data, a priority and pick conditions, with the accept and redeem info
 * types and the condition templates the task is generated from.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Triggers.Actions.Generation;
using GalsaNia.Quatatia.Modules.Triggers.Conditions;
using GalsaNia.Quatatia.Modules.Triggers.Conditions.Generation;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Tasks
{
    public class VOGeneratableTaskTemplate
    {
        [JsonProperty("_id")]
        public MongoId Id { get; set; }

        [JsonProperty("provider_id")]
        public TaskProvider Provider { get; set; }

        [JsonProperty("priority")]
        public int Priority { get; set; }

        [JsonProperty("pick_conditions")]
        public List<VOCondition> PickConditions { get; set; }

        [JsonProperty("accept_info")]
        public VOAcceptGeneratedTaskInfo AcceptInfo { get; set; }

        [JsonProperty("redeem_info")]
        public VORedeemGeneratedTaskInfo RedeemInfo { get; set; }

        /// <summary>
        /// Maps the generated_conditions key, not a name matching the property.
        /// </summary>
        [JsonProperty("generated_conditions")]
        public List<VOGeneratableCondition> GeneratableConditions { get; set; }
    }
}
