/*
 * Trigger condition that counts how many different enclosure decoration templates are currently in
 * the park, built on BaseVarietyInParkCondition. It narrows the base to ENCLOSURE_DECO entities
 * and accepts every template, so any decoration counts toward variety. Its task text and icon are
 * fixed. A click opens the shop on the Enclosure category.
 */
namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    #region

    using System.Collections.Generic;
    using System.ComponentModel;

    using GalsaNia.Core.Game.Entities;
    using GalsaNia.Quatatia.Helper;
    using GalsaNia.Quatatia.Modules.EnclosureDeco;
    using GalsaNia.Quatatia.Modules.Shop;
    using GalsaNia.Quatatia.Modules.Shop.Scripts;
    using GalsaNia.Quatatia.Park;
    using GalsaNia.Quatatia.Services;

    using UnityEngine;

    #endregion

    [System.Serializable]
    [Description("Can be used to check whether an amount of DIFFERENT enclosureDecos are currently in the park (e.g. 'Have 5 different enclosureDecos').")]
    public class EnclosureDecoVarietyInParkCondition : BaseVarietyInParkCondition<VOEnclosureDecoTemplate>
    {
        #region Public Properties

        protected override GameEntityType FittingEntityType
        {
            get
            {
                return GameEntityTypeZoo.ENCLOSURE_DECO;
            }
        }

        #endregion

        #region Public Methods and Operators

        protected override bool CheckTemplateMatch(VOEnclosureDecoTemplate template)
        {
            // Returning true for every template leaves the entity type as the only filter on what
            // counts.
            return true;
        }

        public override Sprite GetIcon()
        {
            return IconUtils.GetIcon("icon_achievement_rarity_expert");
        }

        public override string GetTaskText()
        {
            // The target count is turned into a string and passed as the amount parameter of the
            // localised text.
            return Loca.Get("task_enclosure_deco_variety_in_park_text", "amount", Target + string.Empty);
        }

        /// <summary>
        /// No tooltip, additional icon or additional text is shown.
        /// </summary>
        public override string GetTooltip()
        {
            return string.Empty;
        }

        public override void OnClick()
        {
            var category = new List<ShopCategory> { ShopCategory.Enclosure };

            var action = new ShopWindowAction(category);
            _bus.Publish(new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.ShowBalance | WindowMode.ShowAdvisor, action: action, animate: true, allowPop: true, allowStay: true));
        }

        public override Sprite GetAdditionalIcon()
        {
            return null;
        }

        public override string GetAdditionalIconText()
        {
            return null;
        }

        #endregion
    }
}
