using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Modules.Tasks.Challenges;

namespace GalsaNia.Quatatia.Modules.Tasks.Scripts {
  /// <summary>
  /// Window action for story tasks
  /// </summary>
  public class TaskWindowAction : BaseWindowAction {

    /// <summary>
    /// Holds the task the window should select when it opens. The private setter fixes it after
    /// construction.
    /// </summary>
    public TaskWindowAction(ITask selectedTask) {
      SelectedTask = selectedTask;
    }

    /// <summary>
    /// sets the task witch the Window with start select
    /// </summary>
    public ITask SelectedTask {
      get;
      private set;
    }


  }
}
