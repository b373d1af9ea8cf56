/*
 * Task condition for building a specific park object named by ObjectId. The counting comes from
 * BaseBuiltCondition, which receives ObjectId through GetFieldName. The other members provide the
 * task UI: text and icon from the construction plan's product template, plus a click that opens
 * the warehouse when the player already owns the product and the shop otherwise. The plan is
 * looked up lazily and cached. ItemBuiltConditionGenerated carries the setting used when such
 * conditions are generated.
 */
using System;
using System.ComponentModel;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Modules.Items.Warehouse.Scripts;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Triggers.Conditions.Generation;
using GalsaNia.Quatatia.ValueObjects;
using Newtonsoft.Json;
using UnityEngine;
using GalsaNia.WonderlandEditor;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    /// <summary>
    /// Used by triggered dialogues to check whether a item is in the park
    /// </summary>
    [Serializable]
    [Description("Can be used to check whether a specific item has been built (e.g. 'Build X'). Only counts when the player gets xp for the built item.")]
    public class ItemBuiltCondition : BaseBuiltCondition
    {
        /// <summary>
        /// Object id taken from the items sheet and serialized as "object_id"; it locates the
        /// construction plan and is what GetFieldName returns.
        /// </summary>
        [JsonProperty("object_id"), ExcelField("items", "object_id [dont_import]"), TypeConverter(typeof (ExcelFieldConverter))]
        public string ObjectId { get; set; }

        /// <summary>
        /// Cached plan; NonSerialized, so it is looked up again after deserialization.
        /// </summary>
        [NonSerialized]
        private IConstructionPlan _plan;

        /// <summary>
        /// Asks the construction manager only on the first call and reuses the result; a null
        /// result is not cached and is requested again on the next call.
        /// </summary>
        private IConstructionPlan GetPlan()
        {
            if (_plan == null)
            {
                IConstructionManager constructionManager = ServiceLocator.Instance.GetService<IConstructionManager>();
                _plan = constructionManager.GetPlanForObject(ObjectId);
            }
            return _plan;
        }

        public override string GetTaskText()
        {
            // Fills the "identifier" placeholder of the localized text with the product's
            // translated name.
            return Loca.Get("task_build_object_text", "identifier", GetPlan().ProductTemplate.Translation);
        }

        public override Sprite GetIcon()
        {
            return ProductUtils.GetProductImageSprite(GetPlan().ProductTemplate);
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
            IConstructionPlan plan = GetPlan();
            IProductManager productManager = ServiceLocator.Instance.GetService<IProductManager>();

            // Any stock above zero sends the player to the warehouse to place the product; zero
            // sends them to the shop to buy it.
            int productCount = productManager.GetWarehouse().GetProductCount(plan.ProductTemplate.Id);
            if (productCount > 0)
            {
                //go to warehouse and select the product
                WarehouseWindowAction warehouseWindowAction = new WarehouseWindowAction(plan.ProductTemplate.Id);
                _bus.Publish(new Navigate(this, typeof(WarehouseWindow), NavigateAction.Show, WindowMode.ShowAdvisor, warehouseWindowAction));
            }
            else
            {
                //go to shop and get the product
                ShopWindowAction shopWindowAction = new ShopWindowAction();
                // The shop window is asked to search for this product's template id.
                shopWindowAction.SearchId = plan.ProductTemplate.Id;
                _bus.Publish(new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.ShowBalance | WindowMode.ShowAdvisor, shopWindowAction));
            }
        }

        /// <summary>
        /// Supplies ObjectId to the base class as the field it tracks.
        /// </summary>
        protected override string GetFieldName()
        {
            return ObjectId;
        }
    }

    #region generatable

    [ConditionGenerator(typeof(ItemBuiltCondition))]
    public class ItemBuiltConditionGenerated : VOGeneratableCondition
    {
        /// <summary>
        /// Percentage from 0 to 100, default 40; ShopItemsAvailableCondition declares the same
        /// setting and compares shop items' built percentage against it.
        /// </summary>
        [JsonProperty("built_percent"), Description("Any ShopItem that has its built percentage lower than this value will fulfill this condition. Range is 0-100"), DefaultValue(40)]
        public float AlreadyBuiltPercentage { get; set; }
    }

    #endregion
}
