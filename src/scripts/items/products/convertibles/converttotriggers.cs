/*
 * Trigger condition that tracks how many items of ProductId were created by conversion.
 * StatisticField points at the same statistic key that ConvertProductCommand and
 * CompleteConvertibleRequest increment for the result product id. ProductId therefore names the
 * produced product, not the parts. Progress text is the only text it supplies. Icons are null,
 * tooltip and task text are empty, and clicking does nothing.
 */
using UnityEngine;
using System;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Triggers;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Triggers.Conditions.Generation;
using Newtonsoft.Json;
using GalsaNia.WonderlandEditor;
using System.ComponentModel;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    /// <summary>
    /// Is triggered when the user has gathered a certain amount of parts to complete a product.
    /// </summary>
    [Serializable]
    [Description("Condition for converting products. The progress amount states how many items have been created by converting them (e.g. sunstone parts to sunstones).")]
    public class ConvertProductCondition : StatisticChangedCondition
    {
        [JsonProperty("product_id"), ExcelField("items", "identifier", false), TypeConverter(typeof(ExcelFieldConverter))]
        public string ProductId { get; set; }

        protected override string StatisticField
        {
            // This key is built per product id. A condition only counts conversions whose result
            // id matches exactly.
            get { return StatisticTypes.getProductConvertedField(ProductId); }
        }

        public override Sprite GetIcon()
        {
            return null;
        }

        public override string GetProgressText()
        {
            // Builds the localized "task_text_product_converted" text, with the "product"
            // placeholder filled by the product's translation. A space and the base class's
            // progress number text follow.
            return Loca.Get("task_text_product_converted", new string[] { "product", ProductUtils.GetTranslation(ProductId) }) + " " + GetProgressNumberText();
        }

        public override string GetTaskText()
        {
            // This is empty, so the description appears only through GetProgressText.
            return string.Empty;
        }

        public override Sprite GetAdditionalIcon()
        {
            return null;
        }

        public override string GetAdditionalIconText()
        {
            return null;
        }

        public override string GetTooltip()
        {
            return string.Empty;
        }

        public override void OnClick()
        {
        }
    }
}
