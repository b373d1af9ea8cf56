/*
 * Defines a quest condition that asks for a number of different stores standing in the park.
 * BaseVarietyInParkCondition is given the building entity type and a template filter. Only
 * templates whose building_type is STORE pass the filter. Clicking the task opens the shop with
 * both the building and the shop categories selected.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    [Serializable]
    [Description(@"Can be used to check whether an amount of DIFFERENT stores are currently in the park (e.g. 'Have 5 different stores').")]
    public class StoreVarietyInParkCondition : BaseVarietyInParkCondition<VOBuildingTemplate>
    {
        public StoreVarietyInParkCondition() : base()
        {
        }

        /// <summary>
        /// Limits the base condition to entities of the buildings type before any template is
        /// checked.
        /// </summary>
        protected override GameEntityType FittingEntityType
        {
            get { return GameEntityTypeZoo.BUILDINGS; }
        }

        /// <summary>
        /// Rejects every building template whose type is not STORE, so other buildings never count
        /// toward the variety.
        /// </summary>
        protected override bool CheckTemplateMatch(VOBuildingTemplate template)
        {
            if (template.building_type != BuildingType.STORE)
            {
                return false;
            }

            return true;
        }

        public override Sprite GetIcon()
        {
            // The enum name is appended as it stands, without lowercasing, which gives
            // icon_category_Shop.
            return IconUtils.GetIcon("icon_category_" + ShopCategory.Shop);
        }

        public override Sprite GetAdditionalIcon()
        {
            return null;
        }

        public override string GetAdditionalIconText()
        {
            return null;
        }

        public override string GetTaskText()
        {
            return Loca.Get("task_shop_variety_in_park_text", "amount", Target + string.Empty);
        }

        public override string GetTooltip()
        {
            return string.Empty;
        }

        public override void OnClick()
        {
            // Selects two categories at once, so the shop shows both the Building and the Shop
            // entries.
            List<ShopCategory> categories = new List<ShopCategory>();
            categories.Add(ShopCategory.Building);
            categories.Add(ShopCategory.Shop);
            ShopWindowAction action = new ShopWindowAction(categories);
            _bus.Publish(new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.ShowBalance | WindowMode.ShowAdvisor, action, true, true, true));
        }
    }
}
