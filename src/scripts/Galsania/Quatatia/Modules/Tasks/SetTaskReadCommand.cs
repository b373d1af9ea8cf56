using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Commands;

namespace GalsaNia.Quatatia.Modules.Tasks
{
  public class SetTaskReadCommand : AbstractCommand
  {
    private ITask _task;

    public SetTaskReadCommand(ITask task)
    {
      this._task = task;
    }

    public override string CommandName { get { return "setTaskRead"; } }

    protected override void AddTransferData(Dictionary<string, object> data)
    {
      data.Add("task_id", _task.Id);
    }

    protected override void ExecuteCommand()
    {
      _task.Read = true;
    }
  }
}
