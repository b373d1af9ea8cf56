using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using GalsaNia.Quatatia.Services;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Tasks.Scripts
{
  public class ChallengeViewModel : TaskViewModel
  {
    public ProgressBar ProgressBar;
    public Text ProgressRightLabel;

    public ListConfig FeaturedActionsConfig;

    private ListProvider<IVisualizableAction, ActionViewModel> _featuredActionsProvider;

    protected override void Init()
    {
      base.Init();

      if (_featuredActionsProvider == null)
        _featuredActionsProvider = new ListProvider<IVisualizableAction, ActionViewModel>(FeaturedActionsConfig)
        {
          UpdateDelegate = UpdateFeatured 
        };

      ServiceLocator.Instance.GetService<ISoundManager>().PlaySound("clock_ticking_loop");

      StartTimer();
    }

    private void UpdateFeatured(ActionViewModel comp, IVisualizableAction data)
    {
      comp.Action = data;
    }

    protected override void Refresh()
    {
      base.Refresh();

      if (Task == null)
      {
        if(ProgressBar != null) ProgressBar.gameObject.SetActive(false);
        if(CountdownLabel != null) CountdownLabel.gameObject.SetActive(false);
        return;
      }

      if (ProgressBar != null)
      {
        if (Task.MayFulfill())
        {
          ProgressBar.gameObject.SetActive(false);
          if (ProgressRightLabel != null) ProgressRightLabel.gameObject.SetActive(false);
        }
        else
        {
          ProgressBar.gameObject.SetActive(true);

          float max = 0;
          float current = 0;

          foreach (var condition in Task.Conditions)
          {
            current += condition.Progress;
            max += condition.Target;
          }

          ProgressBar.MaxAmount = max;
          ProgressBar.MinAmount = 0;
          ProgressBar.CurrentAmount = current;

          if (ProgressRightLabel != null)
          {
            ProgressRightLabel.gameObject.SetActive(true);
            ProgressRightLabel.text = Loca.Get("challenge_" + Task.TaskTemplateId + "_progress_text");
          }
        }
      }

      UpdateFeaturedActions();
      RefreshTime();
    }

    private void UpdateFeaturedActions()
    {
      _featuredActionsProvider.UpdateData(Task.RedeemInfo.Actions.Where(a => a is IVisualizableAction && (a as IVisualizableAction).Featured == FeaturedType.Featured).Cast<IVisualizableAction>().OrderBy(e => e.SortValue));
    }

    protected override void UpdateActions()
    {
      _actionProvider.UpdateData(Task.RedeemInfo.Actions.Where(a => a is IVisualizableAction && (a as IVisualizableAction).Featured == FeaturedType.None).Cast<IVisualizableAction>().OrderBy(e => e.SortValue));
    }

    private void RefreshTime()
    {
      if (CountdownLabel != null && Task != null)
      {
        CountdownLabel.gameObject.SetActive(true);
        if (Task.ChallengeExpirationTime.GetRemainingSeconds() > 0)
        {
          CountdownLabel.text = DateUtils.timeSpanString(Task.ChallengeExpirationTime.GetRemainingSeconds());
        }
        else
        {
         CountdownLabel.text = "Done"; 
        }
      }
    }

    protected override void OnTimerTick()
    {
      base.OnTimerTick();
      RefreshTime();
    }
  }
}
