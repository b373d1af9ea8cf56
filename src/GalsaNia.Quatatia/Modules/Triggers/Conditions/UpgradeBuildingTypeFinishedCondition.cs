/*
 * Follows a statistic whose key is the configured building sub type plus "_type_upgraded", so the
 * base statistic condition counts how many upgrades of that type have finished. The same sub type
 * also selects the localised task text. The icon is fixed, and there is no extra icon, tooltip or
 * click action.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Park;
using GalsaNia.WonderlandEditor;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using GalsaNia.Quatatia.Services;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    [Serializable]
    public class UpgradeBuildingTypeFinishedCondition : StatisticChangedCondition
    {
        protected override string StatisticField
        {
            // With BuildingType "shop", the tracked key is "shop_type_upgraded".
            get { return BuildingType + "_type_upgraded"; }
        }

        [TypeConverter(typeof(BuildingTypesConverter))]
        [Description("The sub type of the building")]
        [JsonProperty("sub_type")]
        public string BuildingType { get; set; }

        public override string GetTaskText()
        {
            return Loca.Get("task_finish_upgrade_building_type_" + BuildingType + "_text");
        }

        public override Sprite GetIcon()
        {
            return IconUtils.GetIcon("icon_level_aufstieg");
        }

        public override Sprite GetAdditionalIcon()
        {
            return null;
        }

        public override string GetAdditionalIconText()
        {
            return null;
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
