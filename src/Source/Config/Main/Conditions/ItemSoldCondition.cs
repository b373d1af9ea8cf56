/*
 * Task condition for selling a specific product. Its progress comes from
 * StatisticChangedCondition, which tracks the statistic named after ObjectId with a "_sold"
 * suffix. The other members supply task text and an icon from the product template, which is
 * looked up lazily from the product manager and cached. A click opens the warehouse when the
 * player owns the product and the shop searching for it otherwise.
 */
using System;
using System.ComponentModel;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Modules.Items.Warehouse.Scripts;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.ValueObjects;
using Newtonsoft.Json;
using UnityEngine;
using GalsaNia.WonderlandEditor;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    [Serializable]
    [Description("Can be used to check whether a specific item has been sold (e.g. 'Sell X').")]
    public class ItemSoldCondition : StatisticChangedCondition
    {
        /// <summary>
        /// Product identifier from the items sheet, serialized as "object_id"; it names the tracked
        /// statistic and also selects the template.
        /// </summary>
        [JsonProperty("object_id"), ExcelField("items", "identifier"), TypeConverter(typeof (ExcelFieldConverter))]
        public string ObjectId { get; set; }

        /// <summary>
        /// Holds the cached product template; NonSerialized, so it is looked up again after
        /// deserialization.
        /// </summary>
        [NonSerialized]
        private IProductTemplate _plan;

        /// <summary>
        /// Queries the product manager only on the first call; a null template is not cached and is
        /// requested again.
        /// </summary>
        private IProductTemplate GetProduct()
        {
            if (_plan == null)
            {
                IProductManager productManager = ServiceLocator.Instance.GetService<IProductManager>();
                _plan = productManager.GetTemplate(ObjectId);
            }
            return _plan;
        }

        protected override string StatisticField
        {
            // Example: an ObjectId of "lamp" makes the base class track the statistic "lamp_sold".
            get { return GetFieldName() + "_sold"; }
        }

        public override string GetTaskText()
        {
            return Loca.Get("task_sell_item_text", "identifier", GetProduct().Translation);
        }

        public override Sprite GetIcon()
        {
            return ProductUtils.GetProductImageSprite(GetProduct());
        }

        /// <summary>
        /// this method gets used to determine the large icon shown on the task.
        /// please use a bigger icon for this method!!!
        /// </summary>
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
            //no tooltip
            return string.Empty;
        }

        public override void OnClick()
        {
            IProductTemplate product = GetProduct();
            IProductManager productManager = ServiceLocator.Instance.GetService<IProductManager>();

            int productCount = productManager.GetWarehouse().GetProductCount(product.Id);
            // A warehouse count above zero opens the warehouse at the product; otherwise the shop
            // opens with a search for it.
            if (productCount > 0)
            {
                //let the player know that he has the product
                WarehouseWindowAction warehouseWindowAction = new WarehouseWindowAction(product.Id);
                _bus.Publish(new Navigate(this, typeof(WarehouseWindow), NavigateAction.Show, WindowMode.ShowAdvisor, warehouseWindowAction));
            }
            else
            {
                //go to shop and get the product
                ShopWindowAction shopWindowAction = new ShopWindowAction();
                shopWindowAction.SearchId = product.Id;
                _bus.Publish(new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.ShowBalance | WindowMode.ShowAdvisor, shopWindowAction));
            }
        }

        /// <summary>
        /// Protected and non-virtual here; StatisticField builds the statistic name from it.
        /// </summary>
        protected string GetFieldName()
        {
            return ObjectId;
        }
    }
}
