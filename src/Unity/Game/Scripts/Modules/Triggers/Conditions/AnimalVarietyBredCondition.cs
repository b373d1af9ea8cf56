/*
 * Task condition whose progress is the number of distinct bred-animal statistics recorded.
 * CalcProgress counts every statistic key ending in _bred, apart from the overall animals_bred
 * total; keys lion_bred, zebra_bred and animals_bred give 2. A key counts once it exists, whatever
 * its value. Init resolves IStatistics and subscribes to StatisticChangedMessage, and any change
 * to a _bred key triggers RefreshProgress.
 */
using System.ComponentModel;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Breeding;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Statistics.Messages;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Services;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    [System.Serializable]
    [Description("Can be used to check how many different animal types have been bred.")]
    public class AnimalVarietyBredCondition : VOTaskCondition
    {
        /// <summary>
        /// Not serialized, so Init fills it again after loading.
        /// </summary>
        [System.NonSerialized]
        protected IStatistics _statistics;

        public AnimalVarietyBredCondition()
        {
            CalcStartCount = true;
        }

        protected override void Init()
        {
            _statistics = ServiceLocator.Instance.GetService<IStatistics>();
            Subscribe(_bus.Subscribe<StatisticChangedMessage>(OnStatisticChanged));
        }

        protected virtual void OnStatisticChanged(StatisticChangedMessage msg)
        {
            if (msg.Stat.EndsWith("_bred", System.StringComparison.Ordinal))
            {
                RefreshProgress();
            }
        }

        protected override int CalcProgress()
        {
            int result = 0;
            
            foreach (string stat in _statistics.Stats.Keys)
            {
                if (stat.EndsWith("_bred", System.StringComparison.Ordinal) && stat != "animals_bred")
                {
                    result ++;
                }
            }

            return result;
        }

        public override Sprite GetIcon()
        {
            return IconUtils.GetIcon("icon_achievement_breeding_expert");
        }

        public override string GetTooltip()
        {
            return string.Empty;
        }

        /// <summary>
        /// Clicking opens the breeding slots overview with a null argument.
        /// </summary>
        public override void OnClick()
        {
            ServiceLocator.Instance.GetService<IBreedingManager>().ShowBreedingSlotsWindow(null);
        }

        /// <summary>
        /// Target is turned into a string and inserted into the localized text under the amount
        /// key.
        /// </summary>
        public override string GetTaskText()
        {
            return Loca.Get("task_animal_variety_bred_text", "amount", Target + string.Empty);
        }
        
        public override Sprite GetAdditionalIcon()
        {
            return null;
        }
    
        public override string GetAdditionalIconText()
        {
            return null;
        }
    }
}
