/*
 * Base template record holding only the id, read from the "_id" JSON field.
 */
using Newtonsoft.Json;
using GalsaNia.Quatatia.Modules.Mongo;

namespace GalsaNia.Quatatia.ValueObjects
{
    [System.Serializable, JsonObject]
    public class VOParkObjectTemplate
    {
        [JsonProperty("_id")]
        public MongoId Id { get; set; }
    }
}
