/*
 * Consumable extension holding a template's effect list; consumption is allowed only when every
 * effect may execute.
 */
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Items.Consumables
{
    public class VOConsumable : IConsumable, IProductTemplateExtension
    {
        public VOConsumable() { }

        public List<IAction> Effects {
            get;
            set;
        }

        public IProductTemplate ProductTemplate { get; set; }

        /// <summary>
        /// Stops at the first effect that cannot execute and passes on its reason; an empty list
        /// returns true with an empty reason.
        /// </summary>
        public bool MayConsume(out string reason) {
            foreach (IAction effect in Effects) {
                if (!effect.MayExecute(out reason)) {
                    return false;
                }
            }

            reason = string.Empty;
            return true;
        }
    }
}
