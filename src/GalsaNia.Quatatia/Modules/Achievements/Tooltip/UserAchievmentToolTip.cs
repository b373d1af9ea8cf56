/*
 * Tooltip for one achievement level. The trigger component looks up an IAchievementLevelProvider
 * on its own GameObject and, when one exists, asks ToolTipManager to show a config carrying that
 * level's info. The view then sets the level title and up to two reward actions.
 */
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using GalsaNia.Quatatia.Modules.Triggers.Conditions;
using GalsaNia.Quatatia.Modules.ToolTips;
using UnityEngine.UI;
using UnityEngine;
using System.Linq;

namespace GalsaNia.Quatatia.Modules.Achievements.Tooltip
{

    public class UserAchievmentToolTip : BaseToolTipView<UserAchievmentToolTipConfig>
    {
	    public Text AchievementTitle;

	    public ActionViewModel RewardAction;
        public ActionViewModel RewardAction2;

        protected override void OnAwake()
        {
            base.OnAwake();
        }

        public override void SetData(UserAchievmentToolTipConfig data)
        {
            AchievementTitle.text = data.AchievementLevelInfo.AchievementLevelTitle;
            // The first visualizable action is the main reward; if there is none, RewardAction
            // keeps whatever it showed before.
            var firstAction = data.AchievementLevelInfo.AchievementLevel.Actions.FirstOrDefault(each => each is IVisualizableAction);

            if (firstAction != null)
            {
                RewardAction.Action = firstAction as IVisualizableAction;
            }

            // Searches from the second action on; e.g. actions A and B, both visualizable, show A
            // first and B second.
            var firstBonusAction = data.AchievementLevelInfo.AchievementLevel.Actions.Skip(1).FirstOrDefault(each => each is IVisualizableAction);
            
            if (firstBonusAction != null)
            {
                RewardAction2.Action = firstBonusAction as IVisualizableAction;
            }
        }
    }

    public class UserAchievmentToolTipConfig : IToolTipConfig
    {
        public UserAchievmentToolTipConfig(Modules.Achievements.ViewModels.AchievementLevelInfo achievementLevel, BaseToolTipTrigger trigger)
        {
            AchievementLevelInfo = achievementLevel;
            Trigger = trigger;
        }

        public string PrefabName
        {
            get
            {
                return "UserAchievmentToolTip";
            }
        }

        public BaseToolTipTrigger Trigger { get; private set; }

		public Modules.Achievements.ViewModels.AchievementLevelInfo AchievementLevelInfo { get; set; }
    }

    public class UserAchievmentToolTipTrigger : BaseToolTipTrigger
    {
        IAchievementLevelProvider _achievementLevelProvider;
        protected override void Awake()
        {
            base.Awake();
            // Looked up once in Awake, so the provider must already be on the same GameObject at
            // that point.
            _achievementLevelProvider = GetComponent<IAchievementLevelProvider>();
        }

        protected override bool MayTrigger()
        {
            // Without a provider no tooltip is created.
            return (_achievementLevelProvider != null);
        }

        protected override void CreateToolTip(Vector2 position)
        {
            // Level info is read at show time, so the tooltip reflects the provider's value at
            // that moment.
            ToolTipManager.Instance.ShowToolTip(new UserAchievmentToolTipConfig(_achievementLevelProvider.AchievementLevelInfo, this), position);
        }
    }
}
