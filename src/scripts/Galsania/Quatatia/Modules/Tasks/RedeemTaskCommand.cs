using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Sound.Scripts;
using GalsaNia.Quatatia.Modules.Systemlog;
using GalsaNia.Quatatia.Modules.Tasks.Systemlog;
using GalsaNia.Quatatia.Modules.Triggers;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using GalsaNia.Quatatia.Modules.Triggers.Conditions;

namespace GalsaNia.Quatatia.Modules.Tasks
{
  public class RedeemTaskCommand : AbstractCommand
  {
    private ITask _task;
    private List<Dictionary<string, object>> _actionParams; 
    private ITaskManager _taskManager;
    private IEntryDataProvider _entryDataProvider;
    private List<Dictionary<string, object>> _conditionParams;

    public RedeemTaskCommand(ITask task, ITaskManager taskManager, IEntryDataProvider entryDataProvider)
    {
      _task = task;
      _taskManager = taskManager;
      _entryDataProvider = entryDataProvider;
      _actionParams = new List<Dictionary<string, object>>();
      _conditionParams = new List<Dictionary<string, object>>();
    }

    public override string CommandName { get { return "redeemTask"; } }

    protected override void ExecuteCommand()
    {
      // if the task was generated, just delete it from the list
      if (_task.Flags.Contains(TaskFlag.Generated))
      {
        _taskManager.RemoveTask(_task);
      }
      // else set status to redeemed
      else
      {
        _task.ChangeState(TaskState.Redeemed);
      }

      var actionData = new Dictionary<GlobalActionParam, object> {{GlobalActionParam.Task, _task}};
      foreach (var action in _task.RedeemInfo.Actions)
      {
        action.Execute(actionData);
        _actionParams.Add(action.GetParams());
      }

      foreach (var condition in _task.Conditions)
      {
        condition.CleanUp();
        _conditionParams.Add(condition.GetParams());
      }

      ServiceLocator.Instance.GetService<ISoundManager>().PlaySound("quest_complete");

      _messageBus.Publish(new TaskRedeemedMessage(this, _task));
      _statistics.IncrementStat(_task.Provider.ToString().ToLower() + "_tasks_finished", 1);
      
      _systemlog.AddLog(_entryDataProvider.EntryDataType, new TaskEntryData(_task.DailyTaskTemplateId ?? _task.TaskTemplateId, TaskState.Redeemed));
    }

    protected override void AddTransferData(Dictionary<string, object> data)
    {
      data.Add("task_instance_id", _task.Id);
      data.Add("action_params", _actionParams);
      data.Add("condition_params", _conditionParams);
    }

    protected override IEnumerator PlayExecutionEffects()
    {
      yield return base.PlayExecutionEffects();
    }
  }
}
