/*
 * Payload-free signal that the whole unlock set was replaced; receivers query the unlock manager.
 */
using GalsaNia.Core.Messages;
namespace GalsaNia.Quatatia.Modules.Unlocking {
  public class UnlockedObjectsReceivedMessage : MessageBase {
    public UnlockedObjectsReceivedMessage(object sender) : base(sender) {
    }
  }
}
