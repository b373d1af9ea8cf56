/*
 * JSON-mapped data for redeeming a generated task: an array of action templates and the id of a
 * dialogue.
 */
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Triggers.Actions.Generation;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Tasks
{
    public class VORedeemGeneratedTaskInfo
    {
        [JsonProperty("actions")]
        public VOGeneratableAction[] Actions { get; set; }

        [JsonProperty("dialogue_id")]
        public MongoId DialogueId { get; set; }
    }
}
