/*
 * Overlay popup that lists login rewards. ProcessData stores the reward actions and sets localized
 * title and body. Init shows the visualizable rewards either in a paged swipe list or in a plain
 * list, depending on how many there are. Closing plays each visualizable reward's execute effect
 * and then asks the login reward manager to fetch, which executes the rewards and clears the
 * pending ids.
 */
using UnityEngine.UI;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.LoginReward {
    public class LoginRewardNotification : AbstractNotification<LoginRewardNotificationData> {
        public Text Title;
        public Text Content;

        /// <summary>
        /// The swipe list and its pager are used when rewards exceed one page. ActionListConfig is
        /// used otherwise.
        /// </summary>
        public SwipeListConfig ActionSwipeConfig;
        public SwipeListPager ActionPager;
        public ListConfig ActionListConfig;
        private SwipeListContentProvider<ActionViewModel, IVisualizableAction> _actionsContentProvider;
        private ListProvider<IVisualizableAction, ActionViewModel> _actionsListContentProvider;

        private ILoginRewardManager _loginRewardManager;
        List<IAction> _rewards;

        public override void Close() {
            base.Close();

            // Only rewards implementing IVisualizableAction get an effect, played at the world
            // origin.
            foreach(IVisualizableAction rewardAction in this._rewards.Where(a => a is IVisualizableAction)) {
                rewardAction.PlayExecuteEffect(UnityEngine.Vector3.zero);
            }

            // Runs after the effects so the claim happens once the popup is dismissed.
            _loginRewardManager.Fetch();
        }

        protected override void registerServices() {
            base.registerServices();
            // The manager is resolved here and used in Close to claim rewards.
            _loginRewardManager = _serviceLocator.GetService<ILoginRewardManager>();
        }

        protected override void ProcessData(LoginRewardNotificationData data) {
            this._rewards = data.Rewards;
            Title.text = Loca.Get("login_reward_notification_title");
            Content.text = Loca.Get("login_reward_notification_text");
        }

        protected override void Init() {
            base.Init();

            // Both providers are created once and reused on later Init calls, with delegates bound
            // to this instance.
            if(_actionsContentProvider == null) {
                _actionsContentProvider = new SwipeListContentProvider<ActionViewModel, IVisualizableAction>(ActionSwipeConfig);
                _actionsContentProvider.UpdateDelegate = new SwipeListContentProvider<ActionViewModel, IVisualizableAction>.UpdateViewModel(UpdateAction);
                _actionsContentProvider.ResetDelegate = new SwipeListContentProvider<ActionViewModel, IVisualizableAction>.ResetViewModel(ResetAction);
            }

            if(_actionsListContentProvider == null) {
                _actionsListContentProvider = new ListProvider<IVisualizableAction, ActionViewModel>(ActionListConfig);
                _actionsListContentProvider.UpdateDelegate = new ListProvider<IVisualizableAction, ActionViewModel>.UpdateViewModel(UpdateActionList);
            }
            
            List<IVisualizableAction> actionsData = null;
            if(_rewards != null) {
                // Non-visual rewards are filtered out before display.
                actionsData = this._rewards.Where(a => a is IVisualizableAction).Cast<IVisualizableAction>().ToList();
            }

            // For example, with ItemsPerPage 4, five rewards use the paged swipe list and three
            // use the plain list. Null rewards also take the swipe branch.
            if(actionsData == null || actionsData.Count() > this.ActionSwipeConfig.ItemsPerPage) {
                this.ActionPager.gameObject.SetActive(true);
                this.ActionSwipeConfig.gameObject.SetActive(true);
                this.ActionListConfig.gameObject.SetActive(false);
                // The data is loaded into the provider before the config is bound to it.
                _actionsContentProvider.UpdateData(actionsData);
                ActionSwipeConfig.UpdateDataProvider(_actionsContentProvider);
            } else {
                this.ActionPager.gameObject.SetActive(false);
                this.ActionSwipeConfig.gameObject.SetActive(false);
                this.ActionListConfig.gameObject.SetActive(true);
                this._actionsListContentProvider.UpdateData(actionsData);
            }
        }

        void UpdateActionList(ActionViewModel comp, IVisualizableAction data) {
            comp.Action = data;
        }

        void UpdateAction(ActionViewModel comp, IVisualizableAction data, int index) {
            comp.Action = data;
        }

        /// <summary>
        /// Clears a swipe cell's action when the list resets that cell.
        /// </summary>
        void ResetAction(ActionViewModel comp, int index) {
            comp.Action = null;
        }
    }

    public class LoginRewardNotificationData : BaseNotificationData {
        public List<IAction> Rewards { get; set; }
        /// <summary>
        /// Shown as an overlay window.
        /// </summary>
        public override WindowMode WindowMode => WindowMode.ShowOverlay;
    }
}
