/*
 * A price of some PriceType with a settable uint amount, an icon, a tooltip config per trigger, a
 * minimum level and whether the user must confirm.
 */
using GalsaNia.Quatatia.Modules.ToolTips;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using UnityEngine;

namespace GalsaNia.Quatatia.Payment {
    public interface IBasePrice     {
        PriceType Type { get;  }
        uint Amount { get; set; }

        Sprite GetIcon();
        IToolTipConfig GetToolTipConfig(PriceToolTipTrigger trigger);

        uint MinLevel { get; }
        bool UserConfirmationRequired { get; } 
    }
}
