/*
 * Mirrors one feature's unlock state onto a GameObject and hides it while locked; subclasses can
 * change that reaction through OnUnlockedSet. Awake reads the state from the unlock manager if it
 * is initialized, otherwise it waits for UnlockedObjectsReceivedMessage. After that, SetUnlocked
 * keeps a single bus subscription that listens only for the opposite transition.
 */
using System;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Unlocking.Scripts {
  public class UnlockableGameObject : MonoBehaviour {
    public UnlockableFeature Feature;
    private MessageSubscriptionToken _token;
    public Action OnLockedStateChanged;
    /// <summary>
    /// Stays unlocked until the manager's data has been read.
    /// </summary>
    private bool _unlocked = true;

    public bool IsUnlocked {
      get {
        return _unlocked;
      }
    }

    protected void Awake() {
      IUnlockManager manager = ServiceLocator.Instance.GetService<IUnlockManager>();
      var bus = ServiceLocator.Instance.GetService<IMessageBus>();
      if (manager.IsInitialized) {
        _unlocked = manager.IsFeatureUnlocked(Feature);
      }
      else {
        bus.Subscribe<UnlockedObjectsReceivedMessage>(OnUnlockedObjectsReceived);
      }
    }

    /// <summary>
    /// Reapplies the cached state as initial each time the object is enabled.
    /// </summary>
    void OnEnable() {
      SetUnlocked(_unlocked, true);
    }

    void OnDestroy() {
      if (_token != null) {
        _token.Dispose();
        _token = null;
      }
    }

    private void OnUnlockedObjectsReceived(UnlockedObjectsReceivedMessage msg) {
      bool value = ServiceLocator.Instance.GetService<IUnlockManager>().IsFeatureUnlocked(Feature);
      SetUnlocked(value,true);
    }

    private void OnObjectUnlocked(UnlockedObjectMessage msg) {
      if (msg.UnlockedObjectId == Feature) {
        SetUnlocked(true, false);
      }
    }

    private void OnFeatureLocked(LockedFeatureMessage obj) {
      if (obj.LockedFeatureId == Feature) {
        SetUnlocked(false, false);
      }
    }

    /// <summary>
    /// Disposes the previous token first so only one listener is live: while unlocked it waits for
    /// LockedFeatureMessage, while locked for UnlockedObjectMessage.
    /// </summary>
    private void SetUnlocked(bool unlocked, bool initial = false) {
      _unlocked = unlocked;
      if (_token != null) {
        _token.Dispose();
      }
      if (_unlocked) {
        _token = ServiceLocator.Instance.GetService<IMessageBus>().Subscribe<LockedFeatureMessage>(OnFeatureLocked);
      }
      else {
        _token = ServiceLocator.Instance.GetService<IMessageBus>().Subscribe<UnlockedObjectMessage>(OnObjectUnlocked);
      }
      OnUnlockedSet(unlocked, initial);
    }

    protected virtual void OnUnlockedSet(bool unlocked, bool initial = false) {
      if (gameObject != null) {
        gameObject.SetActive(unlocked);
      }
      if (OnLockedStateChanged != null) {
        OnLockedStateChanged();
      }
    }
  }
}
