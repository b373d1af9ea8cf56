/*
 * A UI button that shows one task's challenge countdown and passes clicks up the scene hierarchy.
 * Assigning Task refreshes the button: null hides it, and a task shows it and rewrites the
 * countdown. Init starts the timer, and each tick rewrites the countdown text again.
 */
using GalsaNia.Quatatia.Helper;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Tasks.Challenges.Scripts
{
  public class ChallengeButton : ViewModelBehavior
  {
    public Text Countdown;

    private ITask _task;

    public ITask Task
    {
      get { return _task;}
      set
      {
        _task = value;
        Refresh();
      }
    }

    protected override void Init()
    {
      base.Init();

      StartTimer();
    }

    protected virtual void Refresh()
    {
      if (Task == null)
      {
        gameObject.SetActive(false);
      }
      else
      {
        gameObject.SetActive(true);
        RefreshCountdown();
      }
    }

    private void RefreshCountdown()
    {
      if (Countdown != null)
      {
        // The text shows the seconds left until the challenge expires, formatted by DateUtils.
        Countdown.text = Task == null ? string.Empty : DateUtils.timeSpanString(Task.ChallengeExpirationTime.GetRemainingSeconds());
      }
    }

    public void OnClick()
    {
      // Ancestor components receive "OnShowChallenge" with the current task.
      gameObject.SendMessageUpwards("OnShowChallenge", Task);
    }

    protected override void OnTimerTick()
    {
      base.OnTimerTick();
      RefreshCountdown();
    }
  }
}
