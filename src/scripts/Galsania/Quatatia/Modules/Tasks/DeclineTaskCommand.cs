using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Systemlog;
using GalsaNia.Quatatia.Modules.Tasks.Systemlog;

namespace GalsaNia.Quatatia.Modules.Tasks
{
  public class DeclineTaskCommand : AbstractCommand
  {
    private ITask _task;
    private IEntryDataProvider _entryDataProvider;

    public DeclineTaskCommand(ITask task, IEntryDataProvider entryDataProvider)
    {
      _task = task;
      _entryDataProvider = entryDataProvider;
    }

    public override string CommandName { get { return "declineTask"; } }

    protected override void ExecuteCommand()
    {
      _task.ChangeState(TaskState.Declined);
      _messageBus.Publish(new TaskDeclinedMessage(this, _task));
      _systemlog.AddLog(_entryDataProvider.EntryDataType, new TaskEntryData(_task.DailyTaskTemplateId ?? _task.TaskTemplateId, _task.State));
    }

    protected override void AddTransferData(Dictionary<string, object> data)
    {
      data.Add("task_instance_id", _task.Id);
    }
  }
}
