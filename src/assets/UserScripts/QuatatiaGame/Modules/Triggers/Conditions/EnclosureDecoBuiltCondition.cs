/*
 * Trigger condition for building enclosure decorations, either of any kind or limited to one
 * enclosure type. The optional EnclosureType shapes every key. When it is set, its lower-cased
 * name is appended to the localisation key, the icon name and the counted field name. OnClick
 * opens the warehouse if a matching stored product exists and otherwise opens the shop.
 */
namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    #region

    using System.ComponentModel;

    using GalsaNia.Quatatia.Helper;
    using GalsaNia.Quatatia.Modules.Construction;
    using GalsaNia.Quatatia.Modules.EnclosureDeco;
    using GalsaNia.Quatatia.Modules.Enclosures;
    using GalsaNia.Quatatia.Modules.Items.Warehouse.Scripts;
    using GalsaNia.Quatatia.Modules.Mongo;
    using GalsaNia.Quatatia.Modules.Shop;
    using GalsaNia.Quatatia.Modules.Shop.Scripts;
    using GalsaNia.Quatatia.Services;

    using Newtonsoft.Json;

    using UnityEngine;

    #endregion

    [System.Serializable]
    [Description("Can be used to check whether an enclosure decoration (of a specific enclosure type) get placed (e.g. 'Build X enclosure decos / grass decos'). Only counts when the player gets xp for the built item.")]
    public class EnclosureDecoBuiltCondition : BaseBuiltCondition
    {
        #region JSON Values

        [Description("Optional: The type of the enclosure")]
        [JsonProperty("enclosure_type")]
        public EnclosureType? EnclosureType { get; set; }

        #endregion

        #region Public Methods and Operators

        public override string GetTaskText()
        {
            if (EnclosureType != null)
            {
                // A type named X becomes the key task_build_enclosure_deco_x_text. The target
                // count is passed as a string for the amount parameter.
                return Loca.Get("task_build_enclosure_deco_" + EnclosureType.ToString().ToLower() + "_text", "amount", Target + string.Empty);
            }
            return Loca.Get("task_build_enclosure_deco_text", "amount", Target + string.Empty);
        }

        public override Sprite GetIcon()
        {
            if (EnclosureType != null)
            {
                return IconUtils.GetIcon("icon_category_" + EnclosureType.ToString().ToLower());
            }
            return IconUtils.GetIcon("icon_achievement_decoration_expert");
        }

        public override string GetTooltip()
        {
            return string.Empty;
        }

        public override void OnClick()
        {
            // With no type set, the filter accepts every decoration template; otherwise it accepts
            // only templates whose allowed type equals it.
            var warehouseProduct = GetWarehouseProduct<VOEnclosureDecoTemplate>(ConstructionCategory.EnclosureDeco, t => EnclosureType == null || t.AllowedEnclosureType == EnclosureType);

            if (warehouseProduct != null)
            {
                // Opens the warehouse window focused on the found product's id.
                var action = new WarehouseWindowAction((MongoId)warehouseProduct.ProductId);
                _bus.Publish(new Navigate(this, typeof(WarehouseWindow), NavigateAction.Show, WindowMode.None, action: action, animate: true, allowPop: true, allowStay: true));
            }
            else
            {
                // The shop opens on the Enclosure category, plus the shop category the type maps
                // to when a type is set.
                var category = new System.Collections.Generic.List<ShopCategory>();
                category.Add(ShopCategory.Enclosure);
                if (EnclosureType != null)
                {
                    category.Add(EnclosureType.Value.GetCategory());
                }
                var action = new ShopWindowAction(category);
                _bus.Publish(new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.ShowBalance | WindowMode.ShowAdvisor, action: action, animate: true, allowPop: true, allowStay: true));
            }
        }

        protected override string GetFieldName()
        {
            // The counted field name follows the same suffix, so a typed condition names a
            // different field than the plain enclosure_deco.
            if (EnclosureType != null)
            {
                return "enclosure_deco_" + EnclosureType.ToString().ToLower();
            }
            return "enclosure_deco";
        }

        public override Sprite GetAdditionalIcon()
        {
            // No additional icon or text is shown for this condition.
            return null;
        }

        public override string GetAdditionalIconText()
        {
            return null;
        }

        #endregion
    }
}
