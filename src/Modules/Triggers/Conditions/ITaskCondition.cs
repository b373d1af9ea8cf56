/*
 * Extends ICondition with icons, icon text, a tooltip and a click handler for task displays.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions {
    public interface ITaskCondition : ICondition {

        Sprite GetIcon();
        Sprite GetAdditionalIcon();
        string GetAdditionalIconText();
        string GetTooltip();

        void OnClick();
    }
}
