/*
 * Keeps the set of unlocked features for the current user and announces changes on the message
 * bus. Whenever user data arrives, the set is replaced and a payload-free
 * UnlockedObjectsReceivedMessage follows. LockFeature and UnlockFeature edit the set and publish
 * per-feature messages.
 */
using System.Collections.Generic;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Unlocking;
using GalsaNia.Quatatia.User.Messages;

namespace GalsaNia.Quatatia.Modules.Unlocking {

  public class UnlockManager : InitializableService, IUnlockManager {
   

    private HashSet<UnlockableFeature> _unlockedList;

    public UnlockManager(IMessageBus bus) : base(bus) {
      // Subscribed in the constructor, so user data is taken even before InitializeSelf runs.
      bus.Subscribe<UserDataReceivedMessage>(OnUserReceived);
      _unlockedList = new HashSet<UnlockableFeature>();
    }

    public override int PriorityNum {
      get {
        return 2;
      }
    }

    protected override void InitializeSelf() {
      IsInitializedSelf = true;
    }

    protected override void DeInitializeSelf() {
      if (_unlockedList != null) {
        _unlockedList.Clear();
      }
    }

    public bool IsFeatureUnlocked(UnlockableFeature identifier) {
      return _unlockedList != null && _unlockedList.Contains(identifier);
    }

    /// <summary>
    /// Publishes even when the feature was already locked.
    /// </summary>
    public void LockFeature(UnlockableFeature id) {
      _unlockedList.Remove(id);
      _bus.Publish(new LockedFeatureMessage(this, id));
    }

    public void UnlockFeature(UnlockableFeature id) {
      // Duplicates are ignored: an already unlocked feature sends no message.
      if (!_unlockedList.Contains(id)) {
        _unlockedList.Add(id);
        _bus.Publish(new UnlockedObjectMessage(this, id));
      }
    }

    private void OnUserReceived(UserDataReceivedMessage message) {
      _unlockedList = new HashSet<UnlockableFeature>(message.UserData.UnlockedObjects);
      _bus.Publish(new UnlockedObjectsReceivedMessage(this));
    }

    bool IUnlockManager.IsInitialized {
      get { return IsInitialized; }
    }
  }
}
