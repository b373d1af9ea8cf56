/*
 * Displays a single task in the UI: its texts, provider portrait, progress, condition and action
 * lists, and for timed challenges a countdown with a ticking clock sound. Assigning Task always
 * runs Refresh. With no task, Refresh hides the task elements and empties the lists; otherwise it
 * fills them from the task. Init builds the condition and action list providers only when their
 * configs are set, and starts a one-second timer whose ticks redraw the countdown. Clicks go up
 * the hierarchy by SendMessageUpwards to a parent such as TaskWindow, follow toggles go to the
 * task manager, and DeInit stops the clock sound.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using GalsaNia;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Scripts.UI;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using GalsaNia.Quatatia.Modules.Triggers.Conditions;
using GalsaNia.Quatatia.Modules.ZooLevel;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Modules.Tasks.Challenges;
using GalsaNia.Quatatia.Modules.Mongo;



namespace GalsaNia.Quatatia.Modules.Tasks.Scripts {

  /// <summary>
  /// Task view model
  /// </summary>
  public class TaskViewModel : ViewModelBehavior {

    /// <summary>
    /// Task title
    /// </summary> 
    public Text TaskTitle;

    /// <summary>
    /// Task description
    /// </summary>
    public Text TaskDescription;

    /// <summary>
    /// Hidden when there is no task; otherwise shown with the task's RedeemText.
    /// </summary>
    public Text TaskRedeemText;

    /// <summary>
    /// Shown through SetActiveWithCheck only while a task is set.
    /// </summary>
    public Text ConditionTitle;

    /// <summary>
    /// Reward title
    /// </summary>
    public Text RewardTitle;
 
    /// <summary>
    /// Provider icon
    /// </summary>
    public Image ProviderIcon;

    /// <summary>
    /// Provider variation
    /// </summary>
    public CharVariation ProviderVariation;

    /// <summary>
    /// Visible for every task state except Active, showing fulfilled conditions out of the total.
    /// </summary>
    public ProgressButton ProgressButton;
    /// <summary>
    /// Shown only for Redeemed tasks.
    /// </summary>
    public Transform FulfilledIcon;
    /// <summary>
    /// Shown only for Active or Started tasks, and its value is set from Task.Follow on each
    /// refresh.
    /// </summary>
    public Toggle CheckboxFollow;

    /// <summary>
    /// When true, conditions of a Started task are handed to their views as clickable.
    /// </summary>
    public bool AllowConditionClick;

    /// <summary>
    /// Conditions
    /// </summary>
    public SwipeListConfig ConditionConfig = null;

    /// <summary>
    /// Condition providers
    /// </summary>
    protected SwipeListContentProvider<ConditionViewModel, ICondition> _conditionProvider;

    /// <summary>
    /// Actions
    /// </summary>
    public ListConfig ActionConfig = null;

    /// <summary>
    /// Action providers
    /// </summary>
    protected ListProvider<IVisualizableAction, ActionViewModel> _actionProvider;

    /// <summary>
    /// The task
    /// </summary>
    private ITask _task;

    /// <summary>
    /// The task manager
    /// </summary>
    private ITaskManager _taskManager;

    /// <summary>
    /// Zoo-Level manager
    /// </summary>
    private IZooLevelManager _zooLevelManager;

    /// <summary>
    /// All three elements are shown only for Challenge tasks in Started state; RefreshTime also
    /// hides the label once no seconds remain.
    /// </summary>
    [Header("Challenges (timed quests)")]
    public Transform CountdownArea;
    public Text CountdownLabel;
    public Button ExtendTimeButton;

    /// <summary>
    /// ZooLevel tasks use BackgroundReplacement when both it and Background are set; every other
    /// task type gets DefaultBackground.
    /// </summary>
    [Header("Zoo-Level quests")]
    public Image Background;
    public Sprite BackgroundReplacement;
    public Sprite DefaultBackground;

    /// <summary>
    /// Task
    /// </summary>
    public ITask Task {
      get {
        return _task;
      }
      // Every assignment, including null or the same task, rebuilds the whole view through
      // Refresh.
      set {
        _task = value;
        Refresh();
      }
    } 

    /// <summary>
    /// Gets the actions.
    /// </summary>
    /// <value>The actions.</value>
    public IEnumerable<ActionViewModel> Actions {
      get {
        // Returns an empty array when ActionConfig was unset or Init has not run, so callers can
        // enumerate without a null check.
        return _actionProvider != null ? _actionProvider.Components : new ActionViewModel[0];
      }
    }

    /// <summary>
    /// Registers the services.
    /// </summary>
    protected override void registerServices() {
      base.registerServices();
      // Get managers
      _taskManager = _serviceLocator.GetService<ITaskManager>();
      _zooLevelManager = _serviceLocator.GetService<IZooLevelManager>();
    }

    /// <summary>
    /// Providers are created only once, so a repeated Init keeps the existing ones and their
    /// delegates.
    /// </summary>
    protected override void Init() {
      base.Init();

      // Create condition provider
      if(_conditionProvider == null && ConditionConfig != null) {
        // The swipe list calls UpdateCondition to fill a condition view and ResetCondition to
        // clear one.
        _conditionProvider = new SwipeListContentProvider<ConditionViewModel, ICondition>(ConditionConfig) {
          UpdateDelegate = this.UpdateCondition,
          ResetDelegate = this.ResetCondition
        };
      }

      // Create action provider
      if(_actionProvider == null && ActionConfig != null) {
        // The action list gets an update delegate only; actions are pushed in by UpdateActions.
        _actionProvider = new ListProvider<IVisualizableAction, ActionViewModel>(ActionConfig) {
          UpdateDelegate = this.UpdateAction
        };
      }

      //Start timer with timed click resolution
      StartTimer(1.0f);
    }

    /// <summary>
    /// Stops the clock loop so a challenge countdown is not heard after this view is torn down.
    /// </summary>
    protected override void DeInit() {
      base.DeInit();

      //Stop sound for challenge clock!
      ServiceLocator.Instance.GetService<ISoundManager>().StopSound("clock_ticking_loop");
    }

    /// <summary>
    /// Refresh this instance.
    /// </summary>
    protected virtual void Refresh() {

      // No task: show placeholder texts and hide or empty everything that depends on a task.
      if(Task == null) {
        // Text
        if(TaskTitle != null) {
          TaskTitle.text = Loca.Get("no_story_task_available_title");
        }

        // Text
        if(TaskDescription != null) {
          TaskDescription.text = Loca.Get("no_story_task_available_content");
        }

        if(TaskRedeemText != null) {
          TaskRedeemText.gameObject.SetActive(false);
        }
        // Rewards
        if(RewardTitle != null) {
          RewardTitle.gameObject.SetActiveWithCheck(false);
        }

        // Conditions
        if(ConditionTitle != null) {
          ConditionTitle.gameObject.SetActiveWithCheck(false);
        }

        // Provider icon
        if(ProviderIcon != null) {
          ProviderIcon.gameObject.SetActive(false);
        }

        // Fulfilled icon
        if(FulfilledIcon != null) {
          FulfilledIcon.gameObject.SetActive(false);
        }
        if(CheckboxFollow != null) {
          CheckboxFollow.gameObject.SetActive(false);
        }

        // Condition provider
        if(_conditionProvider != null) {
          // Pushing an empty sequence clears conditions left from the previous task;
          // UpdateDataProvider hands the refreshed provider back to the list config.
          _conditionProvider.UpdateData(Enumerable.Empty<ICondition>());
          ConditionConfig.UpdateDataProvider(_conditionProvider);
        }
        // Action provider
        if(_actionProvider != null) {
          _actionProvider.UpdateData(Enumerable.Empty<IVisualizableAction>());
        }

        // Progress button
        if(ProgressButton != null) {
          ProgressButton.gameObject.SetActive(false);
        }

        // Countdown elements
        if(CountdownArea != null) {
          CountdownArea.gameObject.SetActive(false);
        }
        if(CountdownLabel != null) {
          CountdownLabel.gameObject.SetActive(false);
        }
        if(ExtendTimeButton != null) {
          ExtendTimeButton.gameObject.SetActive(false);
        }
      } else {

        // Text
        if(TaskTitle != null) {
          TaskTitle.text = Task.Name;
        }

        // Text
        if(TaskDescription != null) {
          TaskDescription.text = Task.Description;
        }

        if(TaskRedeemText != null) {
          TaskRedeemText.gameObject.SetActive(true);
          TaskRedeemText.text = Task.RedeemText;
        }

        // Rewards
        if(RewardTitle != null) {
          RewardTitle.gameObject.SetActiveWithCheck(true);
        }

        // Conditions
        if(ConditionTitle != null) {
          ConditionTitle.gameObject.SetActiveWithCheck(true);
        }

        // Countdown elements
        if(CountdownArea != null) {
          // Countdown parts are visible only for a Challenge that is Started.
          CountdownArea.gameObject.SetActive(Task.TaskType == TaskType.Challenge && Task.State == TaskState.Started);
        }
        if(CountdownLabel != null) {
          CountdownLabel.gameObject.SetActive(Task.TaskType == TaskType.Challenge && Task.State == TaskState.Started);
        }
        if(ExtendTimeButton != null) {
          ExtendTimeButton.gameObject.SetActive(Task.TaskType == TaskType.Challenge && Task.State == TaskState.Started);
        }


        // Provider icon
        if(ProviderIcon != null) {
          ProviderIcon.gameObject.SetActive(true);
          // Stays null for any variation not matched below, which makes the plain icon fallback
          // apply.
          Sprite s = null;
          // small or medium variation
          if(ProviderVariation == CharVariation.Small) {
            s = IconUtils.GetIcon("char_" + Task.Provider.ToString().ToLower() + "_medium");
          } else if(ProviderVariation == CharVariation.Medium) {
            s = IconUtils.GetIcon("char_" + Task.Provider.ToString().ToLower() + "_medium");
          }
          // happy that can be used as replacement for small (because the medium doesn't fit well into smaller frame)
          else if(ProviderVariation == CharVariation.Happy) {
            // Builds the key from the lower-cased provider name with the happy suffix.
            s = IconUtils.GetIcon("char_" + Task.Provider.ToString().ToLower() + "happy");
          }
          // If the icon from the variation wasn't found, take the normal icon
          if(s == null) {
            // Falls back to the plain provider icon when the variation icon lookup returned null.
            s = IconUtils.GetIcon("char_" + Task.Provider.ToString().ToLower());
          }
          // assign
          ProviderIcon.sprite = s;
        }

        // Progress button
        if(ProgressButton != null) {
          ProgressButton.gameObject.SetActive(Task.State != TaskState.Active);
          // Example: 3 conditions with 1 fulfilled on a Started task gives 1 of 3; a Redeemed task
          // gives 3 of 3 whatever the conditions report.
          int total = Task.Conditions.Count();
          // Task completed means all completed!
          int current = Task.State == TaskState.Redeemed ? total : Task.Conditions.Count(c => c.Fulfilled);
          ProgressButton.UpdateProgress(current, total);
        }

        // Fulfilled icon
        if(FulfilledIcon != null) {
          FulfilledIcon.gameObject.SetActive(Task.State == TaskState.Redeemed);
        }
        // Follow
        if(CheckboxFollow != null) {
          CheckboxFollow.gameObject.SetActive(Task.State == TaskState.Active || Task.State == TaskState.Started);
          // OnToggleFollow only calls the manager when the new value differs from Task.Follow, so
          // setting isOn here to the task's own value leads to no manager call.
          CheckboxFollow.isOn = Task.Follow;
        }

        // Condition provider
        if(_conditionProvider != null) {
          _conditionProvider.UpdateData(Task.Conditions);
          ConditionConfig.UpdateDataProvider(_conditionProvider);
        }

        // Update actions
        UpdateActions();

        // Zoolevel selection
        if(Task.TaskType == TaskType.ZooLevel) {
          // A ZooLevel task without both sprites set keeps whatever background was shown before.
          if(Background != null && BackgroundReplacement != null) {
            Background.sprite = BackgroundReplacement;
          }
        } else if(Background != null) {
          Background.sprite = DefaultBackground;
        }


        // Stopping before playing means each refresh of a challenge with remaining time restarts
        // the loop; expired challenges and other task types stop it.
        if(Task != null && Task.TaskType == TaskType.Challenge && Task.ChallengeExpirationTime.GetRemainingSeconds() > 0) {
          //Play sound for challenge clock!
          ServiceLocator.Instance.GetService<ISoundManager>().StopSound("clock_ticking_loop");
          ServiceLocator.Instance.GetService<ISoundManager>().PlaySound("clock_ticking_loop", null, false, true);
        } else {
          //Stop sound for challenge clock!
          ServiceLocator.Instance.GetService<ISoundManager>().StopSound("clock_ticking_loop");
        }


        // Draws the countdown at once instead of waiting up to a second for the first timer tick.
        RefreshTime();

      }

    }

    /// <summary>
    /// Refreshes the actions by reselecting.
    /// </summary>
    protected virtual void UpdateActions() {
      if(_actionProvider != null) {
        // Only actions implementing IVisualizableAction are listed, in ascending SortValue order.
        _actionProvider.UpdateData(Task.RedeemInfo.Actions.Where(e => e is IVisualizableAction).Cast<IVisualizableAction>().OrderBy(e => e.SortValue));
      }
    }

    /// <summary>
    /// Click this instance.
    /// </summary>
    public void OnClick() {
      // A parent TaskWindow receives this as OnTaskClicked and makes this task the selected one.
      gameObject.SendMessageUpwards("OnTaskClicked", Task);
    }

    public void OnBuyTimeClicked() {
      // TaskWindow's OnTaskBuyTime only offers an extension for a challenge that still has
      // remaining seconds.
      gameObject.SendMessageUpwards("OnTaskBuyTime", Task);
    }

    public void OnToggleFollow(bool follow) {
      // Skips the manager when the checkbox already matches the task, as happens when Refresh sets
      // isOn.
      if(Task != null && follow != Task.Follow) {
        _taskManager.ToggleFollowTask(Task, follow);
      }
    }

    /// <summary>
    /// Only acts on Challenge tasks; for other types the label keeps the state Refresh gave it.
    /// </summary>
    private void RefreshTime() {
      if(CountdownLabel != null) {
        if(Task != null && Task.TaskType == TaskType.Challenge) {
          if(Task.ChallengeExpirationTime.GetRemainingSeconds() > 0) {
            CountdownLabel.gameObject.SetActive(true);
            // Shows the remaining seconds formatted by DateUtils.timeSpanString.
            CountdownLabel.text = DateUtils.timeSpanString(Task.ChallengeExpirationTime.GetRemainingSeconds());
          } else {
            // Hidden once the challenge has no remaining seconds.
            CountdownLabel.gameObject.SetActive(false);
          }
        }
      }
    }

    /// <summary>
    /// Called by the one-second timer started in Init.
    /// </summary>
    protected override void OnTimerTick() {
      base.OnTimerTick();

      RefreshTime();
    }

    /// <summary>
    /// Updates the condition.
    /// </summary>
    /// <param name="comp">Comp.</param>
    /// <param name="data">Data.</param>
    /// <param name="index">Index.</param>
    private void UpdateCondition(ConditionViewModel comp, ICondition data, int index) {
      // The third argument marks the condition as redeemed and the fourth allows clicking only
      // when AllowConditionClick is set and the task is Started.
      comp.SetData(data, false, _task.State == TaskState.Redeemed, AllowConditionClick && _task.State == TaskState.Started);
    }

    /// <summary>
    /// Resets the condition.
    /// </summary>
    /// <param name="comp">Comp.</param>
    /// <param name="index">Index.</param>
    private void ResetCondition(ConditionViewModel comp, int index) {
      // Clears the view when the swipe list releases it.
      comp.SetData(null, false);
    }

    /// <summary>
    /// Updates the action.
    /// </summary>
    /// <param name="comp">Comp.</param>
    /// <param name="data">Data.</param>
    private void UpdateAction(ActionViewModel comp, IVisualizableAction data) {
      comp.Action = data;
    }


    /// <summary>
    /// Updates the zoo level.
    /// </summary>
    /// <param name="comp">Comp.</param>
    /// <param name="data">Data.</param>
    private void UpdateZooLevel(ZooLevelViewModel comp, VOZooLevel data, int index) {
      // Passes the level data together with the manager's current zoo level.
      comp.SetData(data, _zooLevelManager.ZooLevel);
    }
  }
}
