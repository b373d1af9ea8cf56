/*
 * Bus message naming a feature that was locked; UnlockManager publishes it, and each
 * UnlockableGameObject compares its id with its own feature.
 */
using GalsaNia.Core.Messages;
namespace GalsaNia.Quatatia.Modules.Unlocking {
  public class LockedFeatureMessage : MessageBase {
    public UnlockableFeature LockedFeatureId { get; private set; }

    public LockedFeatureMessage(object sender, UnlockableFeature lockedObjectId) : base(sender) {
      LockedFeatureId = lockedObjectId;
    }
  }
}
