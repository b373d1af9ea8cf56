/*
 * Saved state of one placed enclosure decoration. It holds the template id as a MongoId, exposed
 * as the TemplateId string, and the id of the enclosure holding it, written at placement commit.
 */
namespace GalsaNia.Quatatia.Modules.EnclosureDeco
{
    #region

    using GalsaNia.Quatatia.Modules.Enclosures;
    using GalsaNia.Quatatia.Modules.Mongo;
    using GalsaNia.Quatatia.ValueObjects;

    using Newtonsoft.Json;

    #endregion

    public class VOEnclosureDeco : VOParkObject
    {
        public MongoId enclosure_deco_id { get; set; }

        [JsonProperty("enclosure_instance_id")]
        public string EnclosureInstanceId { get; set; }

        public override string TemplateId
        {
            get
            {
                return (string)enclosure_deco_id;
            }
        }
    }
}
