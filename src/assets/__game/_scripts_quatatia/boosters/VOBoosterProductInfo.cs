/*
 * Extension data for a product template: a string array InBooster plus a reference to a product
 * template.
 */
using System;

using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;

namespace GalsaNia.Quatatia.Modules.Booster
{
    [System.Serializable]
    public class VOBoosterProductInfo : IProductTemplateExtension
    {
        public String[] InBooster { get; set; }

        public IProductTemplate ProductTemplate { get; set; }
    }
}
