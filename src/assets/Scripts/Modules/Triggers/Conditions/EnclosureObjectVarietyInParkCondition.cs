/*
 * A trigger condition that counts how many different enclosure object templates are in the park,
 * optionally of one category. The base class collects entities of the fitting type and keeps the
 * templates that pass CheckTemplateMatch. The other methods build the icon and task text from the
 * category, and a click opens the shop's enclosure category.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.EnclosureObjects;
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
    [Serializable, Description("Can be used to check whether an amount of DIFFERENT enclosureObjects (optional: of a specific type) are currently in the park (e.g. 'Have 5 different (toy) enclosureObjects').")]
    class EnclosureObjectVarietyInParkCondition : BaseVarietyInParkCondition<VOEnclosureObjectTemplate>
    {
        [JsonProperty("enclosure_object_type"), Description("Optional: The type of the enclosureObject")]
        public EnclosureObjectType? EnclosureObjectType { get; set; }

        /// <summary>
        /// Only entities of this type are collected by the base class.
        /// </summary>
        protected override GameEntityType FittingEntityType => GameEntityTypeZoo.ENCLOSURE_OBJECTS;

        protected override bool CheckTemplateMatch(VOEnclosureObjectTemplate template)
        {
            // With no category set, every template matches.
            if (EnclosureObjectType != null)
            {
                if (template.Type != EnclosureObjectType.Value)
                {
                    return false;
                }
            }

            return true;
        }

        public override Sprite GetIcon()
        {
            if (EnclosureObjectType != null)
            {
                // Toy has its own achievement icon. Other categories use "icon_category_" plus the
                // lowercased name.
                if (EnclosureObjectType.Value == Park.EnclosureObjectType.Toy)
                {
                    return IconUtils.GetIcon("icon_achievement_toy_expert");
                }
                else
                {
                    return IconUtils.GetIcon("icon_category_" + EnclosureObjectType.ToString().ToLower());
                }
            }

            // Without a category, a general rarity icon is used.
            return IconUtils.GetIcon("icon_achievement_rarity_expert");
        }

        public override string GetTaskText()
        {
            if (EnclosureObjectType != null)
            {
                // Example: Toy with a target of 5 looks up
                // "task_enclosure_object_variety_toy_in_park_text" with amount "5".
                return Loca.Get("task_enclosure_object_variety_" + EnclosureObjectType.Value.ToString().ToLower() + "_in_park_text", "amount", Target + string.Empty);
            }

            return Loca.Get("task_enclosure_object_variety_in_park_text", "amount", Target + string.Empty);
        }

        public override string GetTooltip()
        {
            return string.Empty;
        }

        public override void OnClick()
        {
            // The shop always opens on the enclosure category, whether or not a category is set.
            var categories = new List<ShopCategory>() { ShopCategory.Enclosure };
            var action = new ShopWindowAction(categories);
            _bus.Publish(new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.ShowBalance | WindowMode.ShowAdvisor, action, true, true, true));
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
