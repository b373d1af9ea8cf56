/*
 * Trigger condition that tracks a statistic counting finished minigames of the configured
 * game_type. It presents the count with the friends icon and a localised task text, and clicking
 * it opens the friends window.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Friends.Scripts;
using GalsaNia.Quatatia.Modules.Minigames;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Park.EntityModules;
using Newtonsoft.Json;
using System.ComponentModel;
using GalsaNia.Core.Application;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    [DescriptionAttribute("Checks how oftern a friend mini game of type game_type has been completed")]
    [System.Serializable]
    
    public class MinigameFinishedCondition: StatisticChangedCondition
    {

        [JsonProperty("game_type")]
        public MinigameType GameType { get; set; }
        
        protected override string StatisticField
        {
            // Key built from the lower-cased enum name, so HuntCrows gives
            // huntcrows_minigame_finished.
            get { return GameType.ToString().ToLower() + "_minigame_finished"; }
        }

        public override Sprite GetIcon()
        {
            return IconUtils.GetIcon("icon_friends");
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
            // The localisation key follows the same pattern, for example
            // task_minigame_finished_huntcrows_text.
            return Loca.Get("task_minigame_finished_" + GameType.ToString().ToLower() + "_text");
        }

        public override string GetTooltip()
        {
            return string.Empty;
        }

        public override void OnClick()
        {
            _bus.Publish(new Navigate(this, typeof(FriendsWindow), NavigateAction.Show, WindowMode.ShowBalance));
        }
    }
}
