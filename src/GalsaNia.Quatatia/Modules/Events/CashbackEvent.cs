/*
 * Data model for a cashback event read from JSON: a list of spend thresholds, each paired with the
 * percentage of spent premium currency that is returned when the event ends.
 */
using System.Collections.Generic;
using System.ComponentModel;
using GalsaNia.Quatatia.Helper;
using Newtonsoft.Json;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Events
{
    public class VOCashbackThreshold
    {
        [Description("Wieviel Premium muss der User ausgeben, um den %-Wert an Premium zu erhalten?")]
        [JsonProperty("thresholds")]
        public int Threshold { get;set; }

        [Description("Wieviel Prozent erhält der User am Ende des Events zurück, wenn er diesen Threshold erreicht hat?.")]
        [JsonProperty("percent")]
        public int Percent { get;set; }
    }

    public class CashbackEvent : VOEventTemplate
    {
        [JsonProperty("thresholds")]
        public List<VOCashbackThreshold> CashbackThresholds {get;set;}

        /// <summary>
        /// The icon is the same for every cashback event and is not read from the template data.
        /// </summary>
        public override Sprite GetIcon()
        {
            return IconUtils.GetIcon("icon-elefant");
        }
    }
}
