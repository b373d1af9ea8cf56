/*
 * Defines a quest condition about placing buildings of one building type, which is set through
 * SubType. The SubType string is turned into localization, icon and field keys, and it is cast to
 * BuildingType to find the matching shop category. GetFieldName hands a per-type key to
 * BaseBuiltCondition. Clicking the task opens the warehouse on a stored product of that type, or
 * the shop for its category when none is stored.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Warehouse.Scripts;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    [Serializable]
    [Description(@"Can be used to check whether a building (of a specific category) get placed (e.g. 'Build X buildings/stores'). Only counts when the player gets xp for the built item.")]
    public class BuildingBuiltCondition : BaseBuiltCondition
    {
        [NonSerialized]
        private IConstructionPlan _plan;

        public BuildingBuiltCondition() : base()
        {
        }

        [TypeConverter(typeof(BuildingTypesConverter))]
        [Description("The sub type of the building")]
        [JsonProperty("sub_type")]
        public string SubType { get; set; }

        public override string GetTaskText()
        {
            // For SubType "Store" and Target 5, this reads task_build_building_store_text with
            // amount "5". Concatenating string.Empty turns Target into text.
            return Loca.Get("task_build_building_" + SubType.ToString().ToLower() + "_text", "amount", Target + string.Empty);
        }

        public override Sprite GetIcon()
        {
            // Buildings in the Shop category share one achievement icon. Every other category uses
            // an icon named after its lowercased category, e.g. Building gives
            // icon_category_building.
            if (ShopCategoryUtil.GetCategory((BuildingType)SubType) == ShopCategory.Shop)
            {
                return IconUtils.GetIcon("icon_achievement_shop_expert");
            }

            return IconUtils.GetIcon("icon_category_" + ShopCategoryUtil.GetCategory((BuildingType)SubType).ToString().ToLower());
        }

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
            return string.Empty;
        }

        public override void OnClick()
        {
            // Looks through the building products in the warehouse for one whose template has the
            // same building type as SubType.
            IUserProduct product = GetWarehouseProduct<VOBuildingTemplate>(ConstructionCategory.Building, delegate (VOBuildingTemplate template)
            {
                return (BuildingType)SubType == template.building_type;
            });

            if (product != null)
            {
                // A matching product is in stock, so the warehouse window opens focused on that
                // product id.
                WarehouseWindowAction action = new WarehouseWindowAction(product.ProductId);
                _bus.Publish(new Navigate(this, typeof(WarehouseWindow), NavigateAction.Show, WindowMode.None, action, true, true, true));
            }
            else
            {
                // Nothing matching is stored, so the shop opens filtered to this building type's
                // single category.
                List<ShopCategory> categories = new List<ShopCategory>();
                categories.Add(ShopCategoryUtil.GetCategory((BuildingType)SubType));
                ShopWindowAction action = new ShopWindowAction(categories);
                _bus.Publish(new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.ShowBalance | WindowMode.ShowAdvisor, action, true, true, true));
            }
        }

        /// <summary>
        /// Builds the per-type key for the base condition, e.g. SubType "Store" gives
        /// building_store.
        /// </summary>
        protected override string GetFieldName()
        {
            return "building_" + SubType.ToString().ToLower();
        }
    }
}
