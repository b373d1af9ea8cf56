/*
 * Defines a task condition whose progress is the number of visitors the visitor manager reports as
 * currently in the park, along with a settings class for generating it. Init looks up the manager
 * and subscribes to the current-visitors and initial-spawn messages, and either message triggers a
 * progress refresh that reads CurrentVisitors again. The task text shows the base class's Target,
 * and clicking the task publishes a tip request.
 */
using System;
using System.ComponentModel;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Tips.Messages;
using GalsaNia.Quatatia.Modules.Visitors;
using GalsaNia.Quatatia.Modules.Triggers.Conditions.Generation;
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    [Serializable]
    [Description("Is fulfilled when a specific amount of visitors are currently in the park.")]
    public class VisitorsInParkCondition : VOTaskCondition
    {
        /// <summary>
        /// Marked non-serialized so it is not stored with the condition; Init fetches it again, and
        /// CalcProgress must not run before that.
        /// </summary>
        [NonSerialized]
        private IVisitorManager _visitorManager;

        protected override int CalcProgress()
        {
            return _visitorManager.CurrentVisitors;
        }

        protected override void Init()
        {
            _visitorManager = ServiceLocator.Instance.GetService<IVisitorManager>();

            Subscribe(_bus.Subscribe<CurrentVisitorsChangedMessage>(OnVisitorsChanged));
            // Both subscriptions are needed because the first spawn of visitors publishes the
            // initial-spawn message instead of the changed message.
            Subscribe(_bus.Subscribe<InitialVisitorsSpawnedMessage>(OnVisitorsChanged));
        }

        private void OnVisitorsChanged(MessageBase msg)
        {
            RefreshProgress();
        }

        public override Sprite GetIcon()
        {
            return IconUtils.GetIcon("icon_achievement_satisfaction_expert");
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
            return Loca.Get("task_visitors_in_park", "amount", Target + string.Empty);
        }

        public override string GetTooltip()
        {
            return string.Empty;
        }

        public override void OnClick()
        {
            _bus.Publish(new ShowTipMessage(this, "tip_visitors"));
        }
    }

    [ConditionGenerator(typeof(VisitorsInParkCondition))]
    [Description("Generates a condition that requires current visitors + range(1, max_amount)")]
    public class VisitorsInParkConditionGenerated : VOGeneratableCondition
    {
        /// <summary>
        /// MaxAmount.
        /// </summary>
        [DefaultValue(1)]
        [JsonProperty("max_amount")]
        [Description("This value gets added to the current visitors amount and is used as target.")]
        public int MaxAmount { get; set; }
    }
}
