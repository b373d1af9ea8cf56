using System;
using System.ComponentModel;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Shop.Messages;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.ValueObjects;
using Newtonsoft.Json;
using UnityEngine;
using GalsaNia.WonderlandEditor;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    /// <summary>
    /// Used by triggered dialogues to check whether a item has been bought
    /// </summary>
    [Serializable]
    [Description("Can be used to check whether a specific item has been bought (e.g. 'Buy X').")]
    public class ItemBoughtCondition : VOTaskCondition
    {
        [JsonProperty("product_id"), ExcelField("items", "identifier"), TypeConverter(typeof (ExcelFieldConverter))]
        public string ProductId { get; set; }

        protected override void Init()
        {
            Subscribe(_bus.Subscribe<ShopItemBoughtMessage>(OnItemBought));
        }

        /// <summary>
        /// Adds the bought amount, not one per message. Items with other ids are ignored.
        /// </summary>
        private void OnItemBought(ShopItemBoughtMessage obj)
        {
            //check whether the product has been bought
            if (obj.Item.Id == ProductId)
            {
                Progress += (int) obj.Amount;
            }
        }

        /// <summary>
        /// Takes the stored BuyCount from the warehouse. A product the user has never held counts
        /// as 0.
        /// </summary>
        protected override int CalcProgress()
        {
            IProductManager productManager = ServiceLocator.Instance.GetService<IProductManager>();
            IUserProduct userProduct = productManager.GetWarehouse().GetProduct(ProductId, null, false);

            return userProduct == null ? 0 : userProduct.BuyCount;
        }

        public override string GetTaskText()
        {
            //get the product and replace the placeholder with the product name
            return Loca.Get("task_item_bought_text", "product", ProductUtils.GetTranslation(ProductId));
        }

        public override Sprite GetIcon()
        {
            return ProductUtils.GetProductImageSprite(ProductId);
        }

        /// <summary>
        /// this method gets used to determine the large icon shown on the task.
        /// please use a bigger icon for this method!!!
        /// </summary>
        public override Sprite GetAdditionalIcon()
        {
            //no additional icon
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
            ShopWindowAction shopWindowAction = new ShopWindowAction();
            // The shop search takes a MongoId, so the string id is cast here.
            shopWindowAction.SearchId = (MongoId)ProductId;
            _bus.Publish(new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.ShowBalance | WindowMode.ShowAdvisor, shopWindowAction));
        }
    }
}
