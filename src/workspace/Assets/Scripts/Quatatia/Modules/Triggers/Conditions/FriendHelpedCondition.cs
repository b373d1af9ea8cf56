/*
 * Defines an achievement task that tracks the "friends_helped" statistic, with a matching
 * generator type carrying a min and max target. The base class watches the statistic. This class
 * only supplies the field name, the icon and the texts, and clicking the task opens the friends
 * window.
 */
using System;
using System.ComponentModel;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Friends.Scripts;
using GalsaNia.Quatatia.Modules.Triggers.Conditions.Generation;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    [ConditionGenerator(typeof (FriendHelpedCondition))]
    public class FriendHelpedConditionGenerated : VOGeneratableCondition
    {
        /// <summary>
        /// These JSON names map the generator's target range from configuration data.
        /// </summary>
        [JsonProperty("min_amount")]
        public int MinAmount { get; set; }

        [JsonProperty("max_amount")]
        public int MaxAmount { get; set; }
    }

    [Description("Help X friends")]
    [Serializable]
    public class FriendHelpedCondition : StatisticChangedCondition
    {
        protected override string StatisticField
        {
            get
            {
                // This is the statistic key the base class follows to measure progress.
                return "friends_helped";
            }
        }

        public override Sprite GetIcon()
        {
            return IconUtils.GetIcon("icon_achievement_hearts_expert");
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
            // The target number is turned into a string and substituted for the "amount"
            // placeholder of the localized text.
            return Loca.Get("task_help_friends_text", "amount", Target + string.Empty);
        }

        public override string GetTooltip()
        {
            return string.Empty;
        }

        public override void OnClick()
        {
            // The friends window opens with the balance shown. No window action is passed, so it
            // uses its default selection.
            _bus.Publish(new Navigate(this, typeof (FriendsWindow), NavigateAction.Show, WindowMode.ShowBalance)); 
        }
    }
}
