/*
 * Read-only tooltip settings naming the "UserProductToolTip" prefab, carrying the owned product
 * and the trigger that opened it.
 */
using GalsaNia.Quatatia.Modules.ToolTips;

namespace GalsaNia.Quatatia.Modules.Items.Products.ToolTip {
    public class UserProductToolTipConfig : IToolTipConfig {
        public UserProductToolTipConfig(IUserProduct product, BaseToolTipTrigger trigger) {
            Product = product;
            Trigger = trigger;
        }

        public string PrefabName
        {
            get { return "UserProductToolTip"; }
        }

        public IUserProduct Product
        {
            get; private set;
        }

        public BaseToolTipTrigger Trigger
        {
            get; private set;
        }
    }
}
