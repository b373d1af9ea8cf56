/*
 * Base record for an object placed in the park, holding its id, cell coordinates, scale and
 * rotation. TemplateId is virtual and returns "0" here, so subclasses supply their own.
 */
using Newtonsoft.Json;
using GalsaNia.Quatatia.Modules.Mongo;

namespace GalsaNia.Quatatia.ValueObjects
{
    public class VOParkObject : IVOParkObject
    {
        [JsonProperty("_id")]
        public MongoId Id { get; set; }

        public int cell_x { get; set; }
        public int cell_y { get; set; }
        public int cell_z { get; set; }

        [JsonProperty("scale")]
        public float Scale { get; set; }

        [JsonProperty("rotation")]
        public float Rotation { get; set; }

        public virtual string TemplateId
        {
            get { return "0"; }
        }
    }
}
