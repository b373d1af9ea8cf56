/*
 * Describes one kind of visitor desire: its type, the shop categories that can satisfy it and a
 * threshold, all fixed when it is built. Beside these sit counters and a percentage that other
 * code can keep writing to.
 */
using GalsaNia.Quatatia.Modules.Shop;

using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Visitors.Desires
{
    public class VOVisitorDesireTemplate
    {
        #region ctor

        public VOVisitorDesireTemplate(VisitorDesireType desireType, IEnumerable<ShopCategory> shopCategories, float threshold)
        {
            DesireType = desireType;
            ShopCategories = shopCategories;
            Threshold = threshold;
        }

        #endregion ctor

        #region Properties
        /// <summary>
        /// These two are public writable fields, unlike the read-only properties. Nothing in this
        /// class keeps them in step with BuiltPercentage.
        /// </summary>
        public int BuiltItems;
        public int AvailableItems;
        public VisitorDesireType DesireType { get; private set; }
        public IEnumerable<ShopCategory> ShopCategories { get; private set; }
        public float BuiltPercentage { get; set; }
        public float Threshold { get; private set; }
        #endregion Properties
    }
}
