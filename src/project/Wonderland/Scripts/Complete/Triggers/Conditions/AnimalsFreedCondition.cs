/*
 * A trigger condition that counts how many animals of one kind the player has set free, read from
 * a statistic through the base class. StatisticField joins ObjectId with a suffix for adults,
 * babies or both, so the three age choices read separate counters. The cached construction plan
 * for ObjectId supplies the task name and icon. OnClick opens the warehouse when the player owns
 * that animal, and otherwise opens the shop searched to it.
 */
using System;
using System.ComponentModel;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Warehouse.Scripts;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Services;
using GalsaNia.WonderlandEditor;
using Newtonsoft.Json;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    [Serializable]
    [Description("Can be used to check how many animals of a certain times have been set free.")]
    public class AnimalsFreedCondition : StatisticChangedCondition
    {
        [JsonProperty("animal_id")]
        [ExcelField("Tiere", "identifier", false)]
        [TypeConverter(typeof(ExcelFieldConverter))]
        public string ObjectId { get; set; }

        /// <summary>
        /// Selects which freed counter is read; Both reads the counter that has no age suffix.
        /// </summary>
        [JsonProperty("animal_age_type")]
        [Description("Wether to count only adult/baby animals only or both.")]
        public AnimalAgeType AgeType { get; set; }

        public enum AnimalAgeType
        {
            Adult,
            Baby,
            Both
        }

        [NonSerialized]
        private IConstructionPlan _plan;

        /// <summary>
        /// Resolved once per instance and cached in the non-serialized _plan.
        /// </summary>
        private IConstructionPlan GetPlan()
        {
            return _plan ?? (_plan = ServiceLocator.Instance.GetService<IConstructionManager>().GetPlanForObject(ObjectId));
        }

        public override string GetTaskText()
        {
            // Baby wraps the animal name in the baby_name text; Adult and Both use the plain name.
            return Loca.Get("task_free_animals_text", "identifier", AgeType != AnimalAgeType.Baby ? GetPlan().ProductTemplate.Translation : Loca.Get("baby_name", "name", GetPlan().ProductTemplate.Translation));
        }

        public override Sprite GetIcon()
        {
            return ProductUtils.GetProductImageSprite(GetPlan().ProductTemplate);
        }

        public override string GetTooltip()
        {
            return string.Empty;
        }

        public override void OnClick()
        {
            var constructionPlan = GetPlan();

            // Warehouse stock decides the target: any stored copy opens the warehouse on it, and
            // none opens the shop search.
            var amount = ServiceLocator.Instance.GetService<IProductManager>().GetWarehouse().GetProductCount(constructionPlan.ProductTemplate.Id);

            if (amount > 0)
            {
                var warehouseWindowAction = new WarehouseWindowAction(constructionPlan.ProductTemplate.Id);
                _bus.Publish(new Navigate(this, typeof(WarehouseWindow), NavigateAction.Show, WindowMode.ShowAdvisor, warehouseWindowAction, true, true));
            }
            else
            {
                var shopWindowAction = new ShopWindowAction(null, null) {SearchId = constructionPlan.ProductTemplate.Id};
                _bus.Publish(new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.ShowBalance | WindowMode.ShowAdvisor, shopWindowAction, true, true));
            }
        }

        protected override string StatisticField
        {
            get
            {
                // E.g. ObjectId lion gives lion_freed_adult, lion_freed_baby or lion_freed; any
                // other enum value falls back to the plain _freed counter.
                switch (AgeType)
                {
                    case AnimalAgeType.Adult:
                        return GetFieldName() + "_freed_adult";
                    case AnimalAgeType.Baby:
                        return GetFieldName() + "_freed_baby";
                    case AnimalAgeType.Both:
                        return GetFieldName() + "_freed"; // both adult and baby simply count all items without any "_adult", "_baby"
                    default:
                        return GetFieldName() + "_freed";
                }
            }
        }

        /// <summary>
        /// The statistic prefix is the raw ObjectId.
        /// </summary>
        protected string GetFieldName()
        {
            return ObjectId;
        }

        public override Sprite GetAdditionalIcon()
        {
            return IconUtils.GetIcon("icon_free_animal");
        }

        public override string GetAdditionalIconText()
        {
            return null;
        }
    }
}
