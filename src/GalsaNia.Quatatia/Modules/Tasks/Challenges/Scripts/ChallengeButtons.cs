using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Tasks.Scripts;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Tasks.Challenges.Scripts
{
  public class ChallengeButtons : ViewModelBehavior
  {
    public ListConfig ButtonList;

    private ITaskManager _taskManager;
    private ListProvider<ITask, ChallengeButton> _buttonDataProvider;
    private IPaymentManager _paymentManager;

    protected override void registerServices()
    {
      base.registerServices();
      _taskManager = _serviceLocator.GetService<ITaskManager>();
      _paymentManager = _serviceLocator.GetService<IPaymentManager>();
    }

    protected override void Init()
    {
      base.Init();

      if (_buttonDataProvider == null)
        _buttonDataProvider = new ListProvider<ITask, ChallengeButton>(ButtonList)
        {
          UpdateDelegate = UpdateData
        };

      AddSubscribtionForCleanup(_bus.Subscribe<TaskAcceptedMessage>(OnTaskAccepted));
      AddSubscribtionForCleanup(_bus.Subscribe<TaskRedeemedMessage>(OnTaskRedeemed));
      AddSubscribtionForCleanup(_bus.Subscribe<TaskFailedMessage>(OnTaskFailed));
      AddSubscribtionForCleanup(_bus.Subscribe<TasksReceivedMessage>(OnTasksReceived));

      RefreshList();
    }

    private void RefreshList()
    {
      if (_taskManager != null)
      {
        _buttonDataProvider.UpdateData(_taskManager.GetTasks().Where(t => t.State == TaskState.Started && t.TaskType == TaskType.Challenge));
      }
    }

    public void OnShowChallenge(ITask task)
    {
      var data = new ChallengeNotificationData
      {
        Task = task,
        Title = Loca.Get("popup_challenge_title")
      };

      var extensionPrice = (uint) Const.Get("challenge_extension_price"); 

      var buttons = new NotificationButton[]
      {
        new NotificationButton(Loca.Get("button_buy_time"), (not) =>
        {
          var request = new ExtendTimeRequest(new VOPrice(extensionPrice, Currency.Premium), task);

          request.ShowConfirmationPopup(Loca.Get("popup_extend_challenge_time_title"),
            Loca.Get("popup_extend_challenge_time_text", "amount", extensionPrice.ToString()),
            (pop) =>
            {
              if (task.ChallengeExpirationTime.GetRemainingSeconds() > 0)
              {
                _paymentManager.ExecuteRequest(request);
              }
              else
              {
                _bus.Publish(new ShowTextMessage(this,
                  Loca.Get("popup_challenge_already_expired_text"),
                  Loca.Get("popup_challenge_already_expired_title"), "icon_attention"));
              }
            }, "icon_fast_forward", null, "alert_button_yes");
        }, NotificationButtonType.Standard),
        new NotificationButton(Loca.Get("button_can_do_it"), null, NotificationButtonType.Positive)
      };

      _bus.Publish(new ShowPopupMessage(this, new NotificationConfig(typeof(ChallengeNotification), buttons, data)));
    }

    private void UpdateData(ChallengeButton button, ITask data)
    {
      button.Task = data;
    }

    private void OnTasksReceived(TasksReceivedMessage msg)
    {
      RefreshList();
    }

    private void OnTaskAccepted(TaskAcceptedMessage msg)
    {
      if (msg.Task.TaskType == TaskType.Challenge) RefreshList();
    }

    private void OnTaskRedeemed(TaskRedeemedMessage msg)
    {
      if (msg.Task.TaskType == TaskType.Challenge) RefreshList();
    }

    private void OnTaskFailed(TaskFailedMessage msg)
    {
      if (msg.Task.TaskType == TaskType.Challenge) RefreshList();
    }

  }
}
