using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Sound.Scripts;
using GalsaNia.Quatatia.Modules.Systemlog;
using GalsaNia.Quatatia.Modules.Tasks.Systemlog;

namespace GalsaNia.Quatatia.Modules.Tasks
{
  public class TaskFailedCommand : AbstractCommand
  {
    private ITask _task;
    private ITaskManager _taskManager;

    public TaskFailedCommand(ITask task, ITaskManager taskManager)
    {
      this._task = task;
      _taskManager = taskManager;
    }

    public override string CommandName { get { return "failedTask"; } }

    protected override void ExecuteCommand()
    {
      _task.ChangeState(TaskState.Failed);
      _taskManager.RemoveTask(_task);

      ServiceLocator.Instance.GetService<ISoundManager>().PlaySound("clock_times_up");

      _messageBus.Publish(new TaskFailedMessage(this, _task));
    }

    protected override void AddTransferData(Dictionary<string, object> data)
    {
      data.Add("task_instance_id", _task.Id);
    }
  }
}
