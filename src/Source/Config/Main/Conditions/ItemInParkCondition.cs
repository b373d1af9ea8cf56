/*
 * Task condition whose progress is how many entities in the park were placed from the object named
 * by ObjectId; BaseInParkCondition does the recounts and the incremental updates. CheckEntityMatch
 * holds all of the counting logic here. The remaining members supply task text, an icon and a
 * click that opens the shop searching for the product, all taken from a construction plan that is
 * looked up lazily and cached.
 */
using System;
using System.ComponentModel;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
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
    [Description("Can be used to check whether a specific item is currently placed in the park (e.g. 'Have X in your zoo')")]
    public class ItemInParkCondition : BaseInParkCondition
    {
        [JsonProperty("object_id"), ExcelField("items", "object_id [dont_import]"), TypeConverter(typeof (ExcelFieldConverter))]
        public string ObjectId { get; set; }

        [NonSerialized]
        private IConstructionPlan _plan;

        /// <summary>
        /// Asks the construction manager only on the first call; a null plan is not cached and is
        /// requested again next time.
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

        protected override bool CheckEntityMatch(GameEntity entity)
        {
            ParkObjectDataProvider objectData = entity.GetModule<ParkObjectDataProvider>();
            // Entities without a ParkObjectDataProvider module are never counted.
            if (objectData == null)
                return false;

            // Exact id comparison, so two placed copies of the same object give progress 2.
            return objectData.Template.Id == ObjectId;
        }

        public override string GetTaskText()
        {
            // Fills the "item" placeholder with the product's translated name.
            return Loca.Get("task_item_in_park_text", "item", GetPlan().ProductTemplate.Translation);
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
            // Always opens the shop, even when the product is already in the warehouse.
            ShopWindowAction shopWindowAction = new ShopWindowAction();
            shopWindowAction.SearchId = GetPlan().ProductTemplate.Id;
            _bus.Publish(new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.ShowBalance | WindowMode.ShowAdvisor, shopWindowAction));
        }
    }
}
