/*
 * Trigger condition that watches a per-object statistic named after ObjectId to detect a finished
 * construction, and shows the matching product in the task UI. Task text and icon come from the
 * construction plan, which is looked up once and cached. Clicking opens the warehouse filtered to
 * the product when the player has it stored, and otherwise opens the shop searching for it.
 */
using System;
using GalsaNia.Core.Service;
using Newtonsoft.Json;
using System.ComponentModel;
using GalsaNia.WonderlandEditor;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Input;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using GalsaNia.Quatatia.Modules.Items.Warehouse.Scripts;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{

    [Serializable]
    [Description("ONLY USE THIS WITH CONSTRUCTED ENTITIES (e.g. enclosures, buildings). Can be used to check whether a specific construction has finished (e.g. 'Finish X'). Also counts when the player did NOT receive xp for the item.")]
    public class ConstructionFinishedCondition : StatisticChangedCondition
    {
        /// <summary>
        /// Cached plan. It is not serialized, so it is fetched again after deserialization.
        /// </summary>
        [NonSerialized]
        private IConstructionPlan _plan;

        [ExcelField("items", "object_id [dont_import]"), TypeConverter(typeof(ExcelFieldConverter))]
        [JsonProperty("object_id")]
        public string ObjectId { get; set; }

        protected override string StatisticField
        {
            get
            {
                // For example, ObjectId zebra_enclosure watches the statistic
                // zebra_enclosure_finished.
                return ObjectId + "_finished";
            }
        }

        private IConstructionPlan GetPlan()
        {
            if (_plan == null)
            {
                // Looked up lazily on first use. ObjectId must name an object that has a plan,
                // because every caller dereferences the result.
                _plan = ServiceLocator.Instance.GetService<IConstructionManager>().GetPlanForObject(ObjectId);
            }
            return _plan;
        }

        public override string GetTaskText()
        {
            return Loca.Get("task_finish_object_text", new string[] { "identifier", GetPlan().ProductTemplate.Translation });
        }

        public override Sprite GetIcon()
        {
            return GetPlan().ProductTemplate.GetProductImageSprite();
        }

        public override string GetTooltip()
        {
            // No tooltip. The additional icon and its text are null as well.
            return string.Empty;
        }

        public override void OnClick()
        {
            var plan = GetPlan();
            var productManager = ServiceLocator.Instance.GetService<IProductManager>();
            var warehouse = productManager.GetWarehouse();
            var count = warehouse.GetProductCount(plan.ProductTemplate.Id);
            // A stored copy sends the player to the warehouse to place it. Otherwise the shop
            // opens with balance and advisor shown.
            if (count > 0)
            {
                var action = new WarehouseWindowAction(plan.ProductTemplate.Id);
                _bus.Publish(new Navigate(this, typeof(WarehouseWindow), NavigateAction.Show, WindowMode.None, action));
            }
            else
            {
                var action = new ShopWindowAction
                {
                    SearchId = plan.ProductTemplate.Id
                };
                _bus.Publish(new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.ShowBalance | WindowMode.ShowAdvisor, action));
            }
        }

        public override Sprite GetAdditionalIcon()
        {
            return null;
        }

        public override string GetAdditionalIconText()
        {
            return null;
        }
    }
}
