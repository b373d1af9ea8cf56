/*
 * Crafting data attached to a product template: the Dust cost to craft it and the Dust gained by
 * milling it.
 */
using System;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Payment;

namespace GalsaNia.Quatatia.Modules.Items.Crafting
{
    [Serializable]
    public class CraftableInfo : IProductTemplateExtension
    {
        IBasePrice _craftPrice;

        public CraftableInfo() {}
        public uint RequiredDust { get; set; }
        public uint DustGain { get; set; }

        /// <summary>
        /// Built once from RequiredDust and cached; e.g. RequiredDust 50 gives a 50 Dust price, and
        /// setting 80 later leaves the price at 50.
        /// </summary>
        public IBasePrice CraftPrice {
            get {
                if (_craftPrice == null) {
                    _craftPrice = new VOPrice(RequiredDust, Currency.Dust);
                }
                return _craftPrice;
            }
        }

        public IProductTemplate ProductTemplate { get; set; }
    }
}
