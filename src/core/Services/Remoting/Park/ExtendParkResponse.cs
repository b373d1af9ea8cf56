/*
 * Reply to a park extension, holding the new size in cells, the extension id, and the animals and
 * buildings that come with it.
 */
using Newtonsoft.Json;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.ValueObjects;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Quatatia.WebServices.DataTransfer
{
    public class ExtendParkResponse
    {
        public ExtendParkResponse()
        {
             
        }

        [JsonProperty("cell_width")]
        public int CellWidth {get;set;}

        [JsonProperty("cell_height")]
        public int CellHeight { get; set; }

        [JsonProperty("extension_id")]
        public string ExtensionId { get; set; }

        public List<VOAnimal> animals { get; set; }
        public List<VOBuilding> buildings { get; set; }

        /// <summary>
        /// Yields one sequence, buildings first and then animals. A null animals list counts as
        /// empty, but a null buildings list makes Cast throw ArgumentNullException once the
        /// sequence is enumerated.
        /// </summary>
        public IEnumerable<IEnumerable<VOParkObject>> GetAllObjectsPackageWise()
        {
            yield return buildings.Cast<VOParkObject>().Concat((animals ?? Enumerable.Empty<VOAnimal>()).Cast<VOParkObject>());
        }
    }
}
