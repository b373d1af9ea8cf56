/*
 * Trigger condition that tracks the "park_extended" statistic through StatisticChangedCondition
 * and supplies its icon, localized task text and tooltip. A generator type lets the condition be
 * produced with an amount range that defaults to 1 to 1.
 */
using System;
using System.ComponentModel;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Triggers.Conditions.Generation;
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    [Serializable]
    [Description("Is fulfilled when the user extends the zoo by buying an extension.")]
    public class ParkExtendedCondition : StatisticChangedCondition
    {
        /// <summary>
        /// The base class watches the statistic stored under this key to track progress toward
        /// Target.
        /// </summary>
        protected override string StatisticField { get => "park_extended"; }

        public override Sprite GetIcon()
        {
            return IconUtils.GetIcon("icon_achievement_expansion_expert");
        }

        public override string GetTaskText()
        {
            // Target is inserted into the localized text under the "amount" placeholder.
            return Loca.Get("task_extend_park", "amount", this.Target + "");
        }

        public override Sprite GetAdditionalIcon()
        {
            return null;
        }

        public override string GetAdditionalIconText()
        {
            return null;
        }

        public override void OnClick()
        {
        }

        /// <summary>
        /// The tooltip shows only the numeric progress text supplied by the base class.
        /// </summary>
        public override string GetTooltip()
        {
            return GetProgressNumberText();
        }
    }

    /// <summary>
    /// The attribute ties this generator to ParkExtendedCondition. The JSON names set the range of
    /// target amounts.
    /// </summary>
    [ConditionGenerator(typeof(ParkExtendedCondition))]
    public class ParkExtendedConditionGenerated : VOGeneratableCondition
    {
        public ParkExtendedConditionGenerated()
        {
            // Both bounds default to 1, so a generated condition asks for exactly one extension
            // unless the data overrides them.
            this.MinAmount = 1;
            this.MaxAmount = 1;
        }
        
        [JsonProperty("min_amount")]
        public int MinAmount { get; set; }

        [JsonProperty("max_amount")]
        public int MaxAmount { get; set; }
    }
}
