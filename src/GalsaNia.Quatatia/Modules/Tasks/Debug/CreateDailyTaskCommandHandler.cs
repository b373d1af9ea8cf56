/*
 * A debug command that asks the backend to create a daily task for the id given to the
 * constructor. The id is sent in the transfer data as "task_id", and ExecuteCommand does nothing
 * locally. When the batch result arrives, ActionDone reads the returned tasks and publishes them
 * as a park simulation response.
 */
using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Scripts.Debugging.Commands;
using GalsaNia.Quatatia.Modules.Friends.Backend;
using GalsaNia.Quatatia.Modules.Friends.Points;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.WebServices.DataTransfer;

namespace GalsaNia.Quatatia.Modules.Tasks.Debug
{
  public class CreateDailyTaskCommandHandler : AbstractDebugCommandHandler
  {
    private string _taskId;

    public CreateDailyTaskCommandHandler(string taskId)
    {
      _taskId = taskId;
    }

    public override string CommandName
    {
      get { return "createDailyTask"; }
    }

    public override void AddTransferData(Dictionary<string, object> data)
    {
      data.Add("task_id", _taskId);
    }

    public override void ExecuteCommand()
    {
    }

    public override void ActionDone(ExecutionBatchResult result)
    {
      base.ActionDone(result);
      var newTasks = new List<Task>();
      // The result data is written out as compact JSON and then read back into the list as Task
      // objects.
      Core.WebServices.RemoteServices.Converter.PopulateObject(newTasks, result.data.ToString(Newtonsoft.Json.Formatting.None), false);

      // Only NewDailyTasks carries data. Every other collection is set to an empty instance
      // instead of null.
      var response = new ParkSimulationResponse
      {
        NewDailyTasks = newTasks,
        Payments = new List<VOUserPayment>(),
        PendingSupportRewards = new List<Support.VOSupportReward>(),
        FriendNews = new GetFriendNewsResponse
        {
          FriendsWithMessages = new List<Quatatia.Modules.Mongo.MongoId>(),
          Points = new List<PointsToFetch>(),
          ReceivedGifts = new Friends.FriendGifts.VOFriendGiftList[0]
        }
      };

      // The message bus comes from the service locator, and this handler is passed as the
      // message's sender.
      ServiceLocator.Instance.GetService<Core.Messages.IMessageBus>().Publish(new ParkBackendSimulationMessage(this, response));
    }
  }
}
