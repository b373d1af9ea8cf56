using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Modules.ZooLevel;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Modules.Tasks.Challenges;



namespace GalsaNia.Quatatia.Modules.Tasks.Scripts {

  /// <summary>
  /// Task window
  /// </summary>
  public class TaskWindow : BaseWindow<TaskWindowAction> {

    /// <summary>
    /// Datasource for new tasks slider
    /// </summary>
    public SwipeListConfig TaskListConfig;

    /// <summary>
    /// Currently selected task
    /// </summary>
    public TaskViewModel SelectedTask;

    /// <summary>
    /// Hint to swipe right for the inactive tasks.
    /// </summary>
    public HintViewModel Hint;

    /// <summary>
    /// Story tasks provider
    /// </summary>
    private SwipeListContentProvider<TaskViewModel, ITask> _taskListProvider;

    /// <summary>
    /// Story manager
    /// </summary>
    private ITaskManager _taskManager;

    /// <summary>
    /// Selected story task
    /// </summary>
    private ITask _selectedTask;

    /// <summary>
    /// The payment manager
    /// </summary>
    private IPaymentManager _paymentManager;

    /// <summary>
    /// Registers the services.
    /// </summary>
    protected override void registerServices() {
      base.registerServices();

      // Service
      _taskManager = _serviceLocator.GetService<ITaskManager>();

      _paymentManager = _serviceLocator.GetService<IPaymentManager>();
    }

    protected override void Init() {
      base.Init();

      // Creates story task provider
      if(_taskListProvider == null) {
        // The provider is built only on the first Init and reused after that. The subset listener
        // is added again on each Init and removed in DeInit, so it is never added twice.
        _taskListProvider = new SwipeListContentProvider<TaskViewModel, ITask>(TaskListConfig) {
          UpdateDelegate = this.UpdateTask,
          ResetDelegate = this.ResetTask
        };
      }

      // Add listener for subset changes
      _taskListProvider.OnSubsetChanged += _taskListProvider_OnSubsetChanged;

      //Reload tasks
      RefreshTasks();

      // Scroll to selected story task
      if(_windowAction != null && _windowAction.SelectedTask != null) {
        // Scrolls to the first task that FindSelectedTask accepts, which is the very instance
        // named by the window action.
        ITask selectedTask = _taskListProvider.JumpToItem(FindSelectedTask);
        SelectTask(selectedTask);
      }
    }

    protected override void LateInit() {
      base.LateInit();

      // Selects the first task of the page now shown. FirstOrDefault gives null instead of
      // throwing when the page is empty.
      ITask selectedTask = _taskListProvider.GetSubset(_taskListProvider.CurrentPageIndex).FirstOrDefault();
      SelectTask(selectedTask);

      // The same key serves as the hint's identifier and as its text key.
      Hint.Config = new Modules.Hints.HintConfig("task_window_hint", Loca.Get("task_window_hint"));
      Hint.Refresh();
    }

    protected override void DeInit() {
      base.DeInit();

      // Unlisten to changes
      if(_taskListProvider != null) {
        _taskListProvider.OnSubsetChanged -= _taskListProvider_OnSubsetChanged;
      }
    }

    /// <summary>
    /// Callback when the subset in the list provider changed.
    /// Update the detail view accordingly.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">E.</param>
    private void _taskListProvider_OnSubsetChanged(object sender, System.EventArgs e) {
      // Each page change moves the detail view to the first task of the new page, or clears it
      // when that page is empty.
      ITask selectedTask = _taskListProvider.GetSubset(_taskListProvider.CurrentPageIndex).FirstOrDefault();
      SelectTask(selectedTask);
    }

    /// <summary>
    /// A task was clicked
    /// </summary>
    /// <param name="task">The clicked task.</param>
    public void OnTaskClicked(ITask task) {
      SelectTask(task);
    }

    public void OnTaskBuyTime(ITask task) {
      // Time can be bought only for challenges that have not run out yet.
      if(task.TaskType == TaskType.Challenge && task.ChallengeExpirationTime.GetRemainingSeconds() > 0) {
        // The price is the constant challenge_extension_price, cast to uint and charged in premium
        // currency.
        uint extensionPrice = (uint)Const.Get("challenge_extension_price");
        ExtendTimeRequest etRequest = new ExtendTimeRequest(new VOPrice(extensionPrice, Currency.Premium), task);

        etRequest.ShowConfirmationPopup(Loca.Get("popup_extend_challenge_time_title"),
        Loca.Get("popup_extend_challenge_time_text", "amount", extensionPrice + string.Empty),
        (n) => {

          //Last check if the challenge is really not yet expired
          if(task.ChallengeExpirationTime.GetRemainingSeconds() > 0) {
            _paymentManager.ExecuteRequest(etRequest);
          } else {
            // If the challenge expired while the popup was open, no request is executed and an
            // expiry message is shown instead.
            _bus.Publish<ShowPopupMessage>(new ShowTextMessage(this, Loca.Get("popup_challenge_already_expired_text"), Loca.Get("popup_challenge_already_expired_title"), "icon_attention"));
          }
        }, "icon_fast_forward", null, "alert_button_yes");
      }



    }

    /// <summary>
    /// Selects the task.
    /// </summary>
    /// <param name="task">Task.</param>
    private void SelectTask(ITask task) {
      _selectedTask = task;
      // SelectedTask may be unassigned; _selectedTask is stored either way.
      if(SelectedTask != null) {
        SelectedTask.Task = task;
      }


    }

    /// <summary>
    /// Finds the selected task.
    /// </summary>
    /// <returns><c>true</c>, if selected task was found, <c>false</c> otherwise.</returns>
    /// <param name="task">Task.</param>
    private bool FindSelectedTask(ITask task) {
      // Both operands are ITask, so == compares references: only the same instance matches, not an
      // equal copy.
      return task == _windowAction.SelectedTask;
    }

    /// <summary>
    /// Refreshs the tasks.
    /// </summary>
    private void RefreshTasks() {
      // Get the story tasks that shall be displayed and reverse the enumerable so that newer tasks appear first
      IEnumerable<ITask> displayedStoryTasks = _taskManager.GetTasks().Where(e => e.State != TaskState.Active).Reverse();
      // Tasks in the Active state are left out. After the reverse, the last task GetTasks returns
      // comes first.
      _taskListProvider.UpdateData(displayedStoryTasks);
      TaskListConfig.UpdateDataProvider(_taskListProvider);
    }

    /// <summary>
    /// Updates the task.
    /// </summary>
    /// <returns>The task.</returns>
    /// <param name="comp">Comp.</param>
    /// <param name="data">Data.</param>
    /// <param name="index">Index.</param>
    private void UpdateTask(TaskViewModel comp, ITask data, int index) {
      comp.Task = data;
    }

    /// <summary>
    /// Resets the task.
    /// </summary>
    /// <param name="comp">Comp.</param>
    /// <param name="index">Index.</param>
    private void ResetTask(TaskViewModel comp, int index) {
      // Clears the view's task when the provider resets the slot at this index.
      comp.Task = null;
    }


  }
}
