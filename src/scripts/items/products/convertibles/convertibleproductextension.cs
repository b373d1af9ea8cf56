/*
 * Convertible settings of a product template, which ProductConverterManager.GetExtensionData
 * builds from the template's "convertible_info" JSON.
 */
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json;
using GalsaNia.Quatatia.Modules.Items.Products;
using System;

namespace GalsaNia.Quatatia.Modules.Items.Products.Convertibles
{
    /// <summary>
    /// Adds convertible into Productconfig.
    /// </summary>
    [Serializable]
    public class ConvertibleProductExtension : IProductTemplateExtension, IExtensionData
    {
        public IProductTemplate ProductTemplate { get; set; }

        /// <summary>
        /// Resolved from Result through the product manager while the extension is parsed.
        /// </summary>
        public IProductTemplate ResultTemplate { get; set; }

        /// <summary>
        /// Parts consumed per conversion. ConvertProduct, ConvertManyNotification and
        /// ConvertProductCommand all divide or multiply by it.
        /// </summary>
        [JsonProperty("required_amount")]
        public int RequiredAmount { get; set; }

        public string Result { get; set; }

        [JsonProperty("result_amount")]
        public int ResultAmount { get; set; }
    }
}
