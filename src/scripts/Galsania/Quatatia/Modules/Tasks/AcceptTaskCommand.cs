using System.Collections;
using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Sound.Scripts;
using GalsaNia.Quatatia.Modules.Systemlog;
using GalsaNia.Quatatia.Modules.Tasks.Systemlog;
using GalsaNia.Quatatia.Modules.Triggers;
using GalsaNia.Quatatia.Modules.Triggers.Actions;

namespace GalsaNia.Quatatia.Modules.Tasks
{
  public class AcceptTaskCommand : AbstractCommand
  {
    private ITask _task;
    private IEntryDataProvider _entryDataProvider;
    private List<Dictionary<string, object>> _actionParams; 

    public AcceptTaskCommand(ITask task, IEntryDataProvider entryDataProvider)
    {
      _task = task;
      _entryDataProvider = entryDataProvider;
      _actionParams = new List<Dictionary<string, object>>();
    }

    public override string CommandName { get { return "acceptTask"; } }

    protected override void ExecuteCommand()
    {
      var actionData = new Dictionary<GlobalActionParam, object>();

      foreach (var action in _task.AcceptInfo.Actions)
      {
        action.Execute(actionData);
        _actionParams.Add(action.GetParams());
      }

      _task.ChangeState(TaskState.Started);
      
      ServiceLocator.Instance.GetService<ISoundManager>().PlaySound("quest_writing");

      _messageBus.Publish(new TaskAcceptedMessage(this, _task));
      
      _systemlog.AddLog(_entryDataProvider.EntryDataType, new TaskEntryData(_task.DailyTaskTemplateId ?? _task.TaskTemplateId, _task.State));
    }

    protected override void AddTransferData(Dictionary<string, object> data)
    {
      data.Add("task_instance_id", _task.Id);
      data.Add("action_params", _actionParams);
    }

    protected override IEnumerator PlayExecutionEffects()
    {
      yield return base.PlayExecutionEffects();
    }
  }
}
