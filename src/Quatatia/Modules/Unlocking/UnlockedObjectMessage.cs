/*
 * Bus message naming a newly unlocked feature; UnlockManager publishes it only on a real state
 * change.
 */
using GalsaNia.Core.Messages;
namespace GalsaNia.Quatatia.Modules.Unlocking {
  public class UnlockedObjectMessage : MessageBase {
    public UnlockableFeature UnlockedObjectId { get; private set; }

    public UnlockedObjectMessage(object sender, UnlockableFeature unlockedObjectId) : base(sender) {
      UnlockedObjectId = unlockedObjectId;
    }
  }
}
