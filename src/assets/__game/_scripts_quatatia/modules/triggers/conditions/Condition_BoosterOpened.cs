/*
 * Trigger condition met once a tracked opening statistic reaches its target. The base class
 * StatisticChangedCondition does the counting. This class only chooses the statistic key: a global
 * booster counter, or a per-template counter when a template id is set. It also supplies the task
 * text, a fixed icon and a click that opens the booster window.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Booster;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Services;

using GalsaNia.WonderlandEditor;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    [Serializable]
    [Description("Fulfilled when X amount of boosters have been opened.")]
    public class BoosterOpenedCondition : StatisticChangedCondition
    {
        [Description("Optional: The type of the booter")]
        [JsonProperty("booster_template")]
        [ExcelField("booster", "identifier", true)]
        [TypeConverter(typeof(ExcelFieldConverter))]
        public string BoosterTemplateId { get; set; }

        protected override string StatisticField
        {
            get
            {
                // An empty or null id tracks all boosters under "booster_opened". An id such as
                // "gold" tracks "booster_opened_gold".
                if (String.IsNullOrEmpty(BoosterTemplateId))
                {
                    return "booster_opened";
                }
                else
                {
                    return "booster_opened_" + BoosterTemplateId;
                }
            }
        }

        public override Sprite GetIcon()
        {
            return IconUtils.GetIcon("icon_booster_premium_small");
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
            if (String.IsNullOrEmpty(BoosterTemplateId))
            {
                return Loca.Get("task_booster_opened_text");
            }
            else
            {
                // The booster name uses the same "booster_<id>_name" key as the template's
                // NameTranslation, and the amount placeholder is filled from Target. The generic
                // text gets no amount parameter.
                return Loca.Get("task_booster_type_opened_text", "boosterType", Loca.Get("booster_" + this.BoosterTemplateId+ "_name"), "amount", this.Target + string.Empty);
            }
        }

        public override string GetTooltip()
        {
            return string.Empty;
        }

        public override void OnClick()
        {
            // Clicking the task opens the booster window in a mode that shows the balance.
            _bus.Publish(new Navigate(this, typeof(BoosterWindow), NavigateAction.Show, WindowMode.ShowBalance));
        }
    }
}
