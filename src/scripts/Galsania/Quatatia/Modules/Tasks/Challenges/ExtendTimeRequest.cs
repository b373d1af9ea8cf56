using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;

namespace GalsaNia.Quatatia.Modules.Tasks.Challenges
{
  public class ExtendTimeRequest : BasePaymentRequest<ExtendTimeRequest>
  {
    public const int EXTEND_SECONDS = 60 * 60 * 8;
    private ITask _challenge;

    public ExtendTimeRequest(IBasePrice price, ITask challenge) : base(price, 1)
    {
      _challenge = challenge;
    }

    protected override void ExecuteCommand()
    {
      base.ExecuteCommand();
      _challenge.ChallengeExpirationTime.Add(EXTEND_SECONDS);
      ServiceLocator.Instance.GetService<ITaskManager>().ResetTaskPushNotification(_challenge);
    }

    protected override void AddTransferData(Dictionary<string, object> data)
    {
      base.AddTransferData(data);
      data.Add("task_instance_id", _challenge.Id);
    }

    public override string CommandName { get { return "buyChallengeTime"; } }
  }
}
