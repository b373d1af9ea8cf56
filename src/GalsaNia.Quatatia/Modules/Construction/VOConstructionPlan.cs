/*
 * Serializable, JSON-mapped data object that links a constructible object id to its construction
 * category, a placement XP amount and the product template it belongs to.
 */
using GalsaNia.Quatatia.Helper;
using Newtonsoft.Json;
using System;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;

namespace GalsaNia.Quatatia.Modules.Construction
{
    [Serializable, JsonObject]
    public class VOConstructionPlan : IConstructionPlan, IProductTemplateExtension, IExtensionData
    {
        public string ObjectId { get; set; }
        public ConstructionCategory Category { get; set; }
        public int PlacementXp { get; set; }
        public IProductTemplate ProductTemplate { get; set; }
    }
}
