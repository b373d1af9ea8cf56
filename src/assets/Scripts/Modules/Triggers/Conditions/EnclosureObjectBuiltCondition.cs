/*
 * A trigger condition for building enclosure objects, optionally limited to one object category.
 * The base class does the counting and reads the name from GetFieldName. The methods here build
 * the matching localisation key, icon and field name from the lowercased category. A click opens
 * the warehouse on a matching stored product if there is one, otherwise the shop's enclosure
 * category.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.EnclosureObjects;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.UserProductInfo;
using GalsaNia.Quatatia.Modules.Items.Warehouse.Scripts;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    [Serializable, Description("Can be used to check whether an enclosure object (of a specific category) get placed (e.g. 'Build X enclosure objects / toys'). Only counts when the player gets xp for the built item.")]
    public class EnclosureObjectBuiltCondition : BaseBuiltCondition
    {
        [JsonProperty("object_type"), Description("Optional: The type of the enclosure object")]
        public EnclosureObjectType? ObjectType { get; set; }
        [NonSerialized]
        private IConstructionPlan _plan;
        public EnclosureObjectBuiltCondition() : base()
        {
        }

        public override string GetTaskText()
        {
            if (ObjectType != null)
            {
                // ToString on a set nullable enum gives the value's name. For example, Toy with a
                // target of 5 looks up "task_build_enclosure_object_toy_text" with amount "5".
                return Loca.Get("task_build_enclosure_object_" + ObjectType.ToString().ToLower() + "_text", "amount", Target + string.Empty);
            }

            return Loca.Get("task_build_enclosure_object_text", "amount", Target + string.Empty);
        }

        public override Sprite GetIcon()
        {
            if (ObjectType != null)
            {
                // Example: Toy gives "icon_achievement_toy_expert". Without a category, the
                // generic enclosure object icon is used.
                return IconUtils.GetIcon("icon_achievement_" + ObjectType.ToString().ToLower() + "_expert");
            }

            return IconUtils.GetIcon("icon_category_enclosure_object");
        }

        public override string GetTooltip()
        {
            return string.Empty;
        }

        public override void OnClick()
        {
            // The filter accepts every template when no category is set, and otherwise only
            // templates of that category.
            var userProduct = GetWarehouseProduct<VOEnclosureObjectTemplate>(ConstructionCategory.EnclosureObject, template => ObjectType != null ? template.Type == ObjectType : true);

            if (userProduct != null)
            {
                // A stored product is shown in the warehouse, so the player can place it without
                // buying another.
                var action = new WarehouseWindowAction(userProduct.ProductId);
                _bus.Publish(new Navigate(this, typeof(WarehouseWindow), NavigateAction.Show, WindowMode.None, action, true, true, true));
            }
            else
            {
                // Without a stored product, the player is sent to the shop's enclosure category to
                // buy one.
                var action = new ShopWindowAction(new List<ShopCategory>() { ShopCategory.Enclosure });
                _bus.Publish(new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.ShowBalance | WindowMode.ShowAdvisor, action, true, true, true));
            }
        }

        protected override string GetFieldName()
        {
            if (ObjectType != null)
            {
                // Example: Toy gives "enclosure_object_toy". Without a category the name is
                // "enclosure_object".
                return "enclosure_object_" + ObjectType.ToString().ToLower();
            }

            return "enclosure_object";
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
