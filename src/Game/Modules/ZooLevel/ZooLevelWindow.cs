/*
 * Shows the zoo's level ladder and the player's place on it. LateInit reads every ZooLevel task
 * template, takes the level each template's IncreaseZooLevelAction grants and sorts the levels in
 * ascending order. It then picks the started ZooLevel task, or failing that the last ZooLevel
 * task, binds it to Task and stores the level its action grants as _currentLevel. The list
 * provider is created once and refilled on each LateInit, and UpdateZooLevel hands every row its
 * level together with _currentLevel.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Modules.Tasks.Scripts;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.ZooLevel {
    public class ZooLevelWindow : BaseWindow {
        public ListConfig ZooLevelList;

        protected ListProvider<VOZooLevel, ZooLevelViewModel> _zooLevelProgress;

        public TaskViewModel Task;
        private ITaskManager _taskManager;

        private int _currentLevel;

        protected override void registerServices() {
            base.registerServices();
            _taskManager = _serviceLocator.GetService<ITaskManager>();
        }

        protected override void LateInit() {
            base.LateInit();

            // The query is lazy and runs only when enumerated. First throws
            // InvalidOperationException for a ZooLevel template whose redeem actions hold no
            // IncreaseZooLevelAction.
            IEnumerable<VOZooLevel> allLevels = _taskManager.TaskTemplates
                                                            .Where((e) => e.TaskType == TaskType.ZooLevel)
                                                            .Select(task => {
                                                                IncreaseZooLevelAction taskAction =
                                                                    (IncreaseZooLevelAction)task.RedeemInfo.Actions.First((a) => a is IncreaseZooLevelAction);

                                                                var vo = new VOZooLevel();
                                                                vo.Level = taskAction.NewZooLevel;
                                                                return vo;
                                                            })
                                                            .OrderBy(level => level.Level);

            ITask currentTask = _taskManager.GetTasks()
                            .FirstOrDefault((e) => e.State == TaskState.Started && e.TaskType == TaskType.ZooLevel);
            Task.Task = currentTask;
            
            IncreaseZooLevelAction newAction = null;
            
            if (currentTask!=null) {
                newAction = (IncreaseZooLevelAction)currentTask.RedeemInfo.Actions.First((e) => e is IncreaseZooLevelAction);             
            } else {
                // With no started ZooLevel task, the last one in GetTasks order is used instead;
                // if none exists, Task.Task stays null from the assignment above.
                ITask last = _taskManager.GetTasks().LastOrDefault((task) => task.TaskType == TaskType.ZooLevel);
                if (last != null) {
                    newAction = (IncreaseZooLevelAction)last.RedeemInfo.Actions.First((e) => e is IncreaseZooLevelAction);
                    Task.Task = last;
                }
            }

            // No ZooLevel task at all gives level 0; a task whose action grants level 3 gives 3,
            // which every row then receives.
            _currentLevel = newAction == null ? 0 : newAction.NewZooLevel;

            if (_zooLevelProgress == null) {
                _zooLevelProgress = new ListProvider<VOZooLevel, ZooLevelViewModel>(ZooLevelList);
                _zooLevelProgress.UpdateDelegate = UpdateZooLevel;
            }

            _zooLevelProgress.UpdateData(allLevels);
        }

        private void UpdateZooLevel(ZooLevelViewModel comp, VOZooLevel data) {
            comp.SetData(data, _currentLevel);
        }
    }
}
