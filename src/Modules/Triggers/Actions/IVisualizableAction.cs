/*
 * Adds display data to an IAction. This covers an icon and sub-icon with the icon's name, amount,
 * description and combined texts, a rarity, a tooltip config per trigger, a sort group and
 * featured level, and a hook that plays the execute effect from a world position and returns a
 * bool.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.ToolTips;
using GalsaNia.Quatatia.Modules.Triggers.Actions.ToolTip;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Triggers.Actions {

    /// <summary>
    /// Sort groups for displayed actions; as numbers they run Follower 0 to Xp 3.
    /// </summary>
    public enum ActionSortValue {
        Follower,
        Products,
        Balance,
        Xp
    }

    public interface IVisualizableAction : IAction {
        IToolTipConfig GetToolTipConfig(ActionToolTipTrigger trigger);
        string GetIconName();
        Sprite GetIcon();
        Sprite GetSubIcon();
        string GetAmountText();
        string GetDescription();
        string GetAmountWithName();
        
        ActionSortValue SortValue { get; }
        FeaturedType Featured { get; }
        bool PlayExecuteEffect(Vector3 startPos);

        ProductRarity GetRarity();
    }
}
