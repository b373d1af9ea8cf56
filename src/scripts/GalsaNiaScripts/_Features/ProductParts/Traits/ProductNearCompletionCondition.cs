/*
 * A trigger condition whose progress is 1 when any warehouse product with a positive count and a
 * ConvertibleProductExtension is missing at most MissingPartsThreshold parts, and 0 otherwise.
 * Init fetches the product manager from the global service locator, and CalcProgress needs it.
 * ProductPartCountComparer orders products by missing parts, fewest first.
 */
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Convertibles;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    [Serializable]
    [Description("Is fulfilled when the user has one or more products that have X or less parts missing")]
    public class ProductNearCompletionCondition : VOCondition
    {
        [JsonProperty("product_part_threshold")]
        [Description("Generate condition only when there are products with equal or less parts missing.")]
        [DefaultValue(2)]
        public float MissingPartsThreshold { get; set; }

        private IProductManager _products;

        protected override int CalcProgress()
        {
            // Missing parts are RequiredAmount minus Count; required 10 with count 8 gives 2,
            // which meets a threshold of 2. Counts above the required amount give a negative
            // value, which also passes.
            bool checkCondition = _products.GetWarehouse().GetProducts().Any(e => e.Count > 0 && e.ProductTemplate.HasExtensionData<ConvertibleProductExtension>() && e.ProductTemplate.GetExtensionData<ConvertibleProductExtension>().RequiredAmount - e.Count <= MissingPartsThreshold);
            return checkCondition ? 1 : 0;
        }

        public override string GetTaskText()
        {
            return Loca.Get("task_complete_product");
        }

        protected override void Init()
        {
            _products = GalsaNia.Core.Service.ServiceLocator.Instance.GetService<IProductManager>();
        }
    }

    /// <summary>
    /// Fewer missing parts sort first; xMissing and yMissing hold the required amounts, and the
    /// differences are taken in the comparisons.
    /// </summary>
    public class ProductPartCountComparer : IComparer<IUserProduct>
    {
        public int Compare(IUserProduct x, IUserProduct y)
        {
            int xMissing = x.ProductTemplate.GetExtensionData<ConvertibleProductExtension>().RequiredAmount;
            int yMissing = y.ProductTemplate.GetExtensionData<ConvertibleProductExtension>().RequiredAmount;

            // For example required 5 with count 4 (1 missing) sorts before required 10 with count
            // 6 (4 missing).
            if (xMissing - x.Count > yMissing - y.Count)
            {
                return 1;
            }

            if (xMissing - x.Count < yMissing - y.Count)
            {
                return -1;
            }

            return 0;
        }
    }
}
