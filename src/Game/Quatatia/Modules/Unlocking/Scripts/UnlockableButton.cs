/*
 * Drives a menu button for an unlockable feature. Locked buttons stay visible but are not
 * interactable and can show a lock image. A live unlock queues the button with the UI manager
 * instead of updating it at once. When the manager picks the button, a coroutine waits for the end
 * of the frame and toggles the menu buttons. PlayUnlockEffects then plays the effects, applies the
 * deferred state, frees the manager's slot and spawns a tutorial hand.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.ToolTips;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Util;
using GalsaNia.Quatatia.Modules.UIManagement;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Unlocking.Scripts {
  public class UnlockableButton : UnlockableGameObject, ITextToolTipProvider, IUIProvider {

    public Button Button;
    public GameObject LockImage;
    public ParticleSystem ImpulseEffect;
    public GameObject TutorialHandPrefab = null;

    private TextToolTipTrigger _toolTipTrigger;
    private bool _routineRunning;
    private ICoroutineStarter _starter;

    private const string FEATURE_LOCKED_TITLE = "feature_button_locked_tt_title";
    /// <summary>
    /// Appended to the feature's lower-cased enum name, so each feature has its own locked tooltip
    /// text key.
    /// </summary>
    private const string FEATURE_LOCKED_TEXT = "_feature_button_locked_tt_text";

    protected new void Awake() {
      base.Awake();
      _toolTipTrigger = GetComponent<TextToolTipTrigger>();
      _routineRunning = false;
      _starter = ServiceLocator.Instance.GetService<ICoroutineStarter>();
    }

    /// <summary>
    /// Replaces the base behaviour, so the GameObject is never deactivated. A non-initial unlock
    /// only queues this provider, and PlayUnlockEffects applies the interactable state and lock
    /// image later. Locks and initial states apply at once.
    /// </summary>
    protected override void OnUnlockedSet(bool unlocked, bool initial = false) {
      if (unlocked && !initial) {
        ServiceLocator.Instance.GetService<IUIManager>().AddToQueue(this);
      }
      else {
        Button.interactable = unlocked;
        if (LockImage != null) {
          LockImage.SetActive(!unlocked);
        }
      }

      if (OnLockedStateChanged != null) {
        OnLockedStateChanged();
      }
    }

    public string ToolTipTitle {
      get {
        return Loca.Get(IsUnlocked ? _toolTipTrigger.TitleLocaKey : FEATURE_LOCKED_TITLE);
      }
    }

    public string ToolTipText {
      get {
        return Loca.Get(IsUnlocked ? _toolTipTrigger.TextLocaKey : Feature.ToString().ToLower() + FEATURE_LOCKED_TEXT);
      }
    }

    public GameObject _tutorialHand { get; private set; }

    /// <summary>
    /// Declines while input is not in default mode, which leaves this entry queued for the UI
    /// manager's next retry. index is always 0, which selects the first queued occurrence of this
    /// button.
    /// </summary>
    public bool ShowNext(out int index) {
      index = 0;
      if (!ServiceLocator.Instance.GetService<IInputManager>().IsDefaultInputMode()) {
        return false;
      }

      StartEffectsRoutine();
      return true;
    }

    private void StartEffectsRoutine() {
      // Blocks a second coroutine while one is pending; PlayUnlockEffects resets the flag.
      if (_routineRunning == false && IsUnlocked) {
        _starter.StartCoroutine(EffectsRoutine());
        _routineRunning = true;
      }
    }

    private IEnumerator EffectsRoutine() {
      yield return new WaitForEndOfFrame();
      MenuButtons.Instance.ToggleButtons(true, PlayUnlockEffects);
    }

    private void PlayUnlockEffects() {
      ServiceLocator.Instance.GetService<ISoundManager>().PlaySound("level_up");

      if (ImpulseEffect != null) {
        ImpulseEffect.Play();
      }

      _routineRunning = false;
      Button.interactable = IsUnlocked;
      if (LockImage != null) {
        LockImage.SetActive(!IsUnlocked);
      }
      // Frees the UI manager's active slot so the next queued provider can be shown.
      ServiceLocator.Instance.GetService<IUIManager>().UIElementRemoved();

      // Spawned at most once; OnButtonClicked destroys it and clears the reference.
      if (_tutorialHand == null && TutorialHandPrefab != null) {
        _tutorialHand = Instantiate(TutorialHandPrefab, this.transform, false);
      }
    }

    public void OnButtonClicked() {
      if (_tutorialHand != null) {
        Destroy(_tutorialHand);
        _tutorialHand = null;
      }
    }
  }
}
