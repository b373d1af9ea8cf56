/*
 * Defines a quest condition that counts how often money was collected from stores. It reads the
 * statistic named money_collected_from_store through StatisticChangedCondition, and it supplies
 * the task text and icon.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    [Serializable]
    [Description(@"Checks how often money has been collected from a store.")]
    public class MoneyCollectedFromStoreCondition : StatisticChangedCondition
    {
        public MoneyCollectedFromStoreCondition() : base()
        {
        }

        /// <summary>
        /// Names the statistic that the base condition watches. The same money pickup icon is used
        /// on the store pins.
        /// </summary>
        protected override string StatisticField
        {
            get { return "money_collected_from_store"; }
        }

        public override Sprite GetIcon()
        {
            return IconUtils.GetIcon("geld_abholen");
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
            // Target is appended to string.Empty so that it fills the amount placeholder as text.
            return Loca.Get("collect_money_from_store_text", "amount", Target + string.Empty);
        }

        public override string GetTooltip()
        {
            return string.Empty;
        }

        public override void OnClick()
        {
        }
    }
}
