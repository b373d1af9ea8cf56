/*
 * Template values for an enclosure decoration read from JSON: the single enclosure type it may go
 * into, the popularity it grants, and the deco space it takes inside an enclosure.
 */
namespace GalsaNia.Quatatia.Modules.EnclosureDeco
{
    using GalsaNia.Quatatia.Modules.Enclosures;
    using GalsaNia.Quatatia.ValueObjects;

    using Newtonsoft.Json;

    [System.Serializable]
    public class VOEnclosureDecoTemplate : VOParkObjectTemplate
    {
        #region JSON Values

        [JsonProperty("allowed_enclosure_type")]
        public EnclosureType AllowedEnclosureType { get; set; }

        public int Popularity { get; set; }

        [JsonProperty("needed_space")]
        public int NeededSpace { get; set; }

        #endregion
    }
}
