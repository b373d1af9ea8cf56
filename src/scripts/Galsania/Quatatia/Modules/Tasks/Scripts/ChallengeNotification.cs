using GalsaNia.Quatatia.Modules.Notifications;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Tasks.Scripts
{
  public class ChallengeNotification : AbstractNotification<ChallengeNotificationData>
  {
    public Text NotificationTitle;
    public ChallengeViewModel ChallengeView;

    private ITask _task;

    protected override void ProcessData(ChallengeNotificationData data)
    {
      _task = data.Task;
      _onClose = data.OnClose;
      if (NotificationTitle != null)
      {
        NotificationTitle.text = data.Title;
      }
    }

    protected override void LateInit()
    {
      base.LateInit();
      ChallengeView.Task = _task;
    }
  }

  public class ChallengeNotificationData : BaseNotificationData
  {
    public override PopupPriority Priority
    {
      get { return PopupPriority.PRIORITY_NORMAL; }
    }
    
    public override WindowMode WindowMode 
    {
      get { return WindowMode.ShowOverlay; }
    }
    
    public NotificationButton.NotificationDelegate OnClose { get; set; }
    public ITask Task { get; set; }
  }
}
