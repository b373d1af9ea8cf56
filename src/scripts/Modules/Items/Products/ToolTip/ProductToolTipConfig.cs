/*
 * Read-only tooltip settings naming the "ProductToolTip" prefab. They carry the template to show
 * and the trigger. InfoTemplate stays null unless given; ProductToolTipTrigger passes the original
 * convertible product there.
 */
using GalsaNia.Quatatia.Modules.ToolTips;

namespace GalsaNia.Quatatia.Modules.Items.Products.ToolTip {
    public class ProductToolTipConfig : IToolTipConfig {
        public ProductToolTipConfig(IProductTemplate product, BaseToolTipTrigger trigger, IProductTemplate infoTemplate = null) {
            Product = product;
            Trigger = trigger;
            InfoTemplate = infoTemplate;
        }

        public string PrefabName
        {
            get { return "ProductToolTip"; }
        }

        public IProductTemplate Product
        {
            get; private set;
        }

        public BaseToolTipTrigger Trigger
        {
            get; private set;
        }

        public IProductTemplate InfoTemplate {
            get;
            private set;
        }
    }
}
