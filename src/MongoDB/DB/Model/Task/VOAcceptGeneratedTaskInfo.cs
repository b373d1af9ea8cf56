/*
 * JSON-mapped data for accepting a generated task, holding a dialogue id.
 */
using GalsaNia.Quatatia.Modules.Mongo;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Tasks
{
    public class VOAcceptGeneratedTaskInfo
    {
        [JsonProperty("dialogue_id")]
        public MongoId DialogueId { get; set; }
    }
}
