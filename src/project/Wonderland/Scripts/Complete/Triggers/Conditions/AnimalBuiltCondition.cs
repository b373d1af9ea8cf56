/*
 * A trigger condition for placing an animal of a given enclosure category; the base class does the
 * counting, keyed by GetFieldName. The category's lowercase enum name builds the task text key,
 * the icon name and the field name. OnClick sends the player to the warehouse when a matching
 * animal is stored there, and otherwise to the shop filtered to that category.
 */
using System;
using System.ComponentModel;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Items.Warehouse.Scripts;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    [Serializable]
    [Description("Can be used to check whether an animal of a specific category get placed (e.g. 'Build forest animal'). Only counts when the player gets xp for the built item.")]
    public class AnimalBuiltCondition : BaseBuiltCondition
    {
        [JsonProperty("category")]
        public EnclosureType Category { get; set; }

        /// <summary>
        /// E.g. a category named Forest gives the key task_build_animal_forest_text; the same
        /// lowercase form feeds GetIcon and GetFieldName.
        /// </summary>
        public override string GetTaskText()
        {
            return Loca.Get("task_build_animal_" + Category.ToString().ToLower() + "_text");
        }

        public override Sprite GetIcon()
        {
            return IconUtils.GetIcon("icon_category_" + Category.ToString().ToLower());
        }

        public override string GetTooltip()
        {
            return string.Empty;
        }

        public override void OnClick()
        {
            // Considers only animal templates whose allowed enclosure type equals Category.
            var warehouseProduct = GetWarehouseProduct<VOAnimalTemplate>(ConstructionCategory.Animal, delegate(VOAnimalTemplate template) { return template.AllowedEnclosureType == Category; });

            if (warehouseProduct != null)
            {
                var warehouseWindowAction = new WarehouseWindowAction(warehouseProduct.ProductId);
                _bus.Publish(new Navigate(this, typeof(WarehouseWindow), NavigateAction.Show, WindowMode.None, warehouseWindowAction, true, true));
            }
            else
            {
                // When the lookup finds no stored match, opens the shop on the animal category
                // narrowed to the shop category mapped from Category.
                var shopWindowAction = new ShopWindowAction(new [] { ShopCategory.Animal, ShopCategoryUtil.GetCategory(Category) });
                _bus.Publish(new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.ShowBalance | WindowMode.ShowAdvisor, shopWindowAction, true, true));
            }
        }

        protected override string GetFieldName()
        {
            // The field the base class counts under, e.g. animal_forest.
            return "animal_" + Category.ToString().ToLower();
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
