/*
 * Command that aborts an upgrade by removing it from the module's current upgrades. It sends only
 * the base transfer data (instance, upgrade and target type) and is named "abortUpgrade".
 */
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Upgrades.Commands {
  internal class AbortUpgradeCommand : AbstractUpgradeCommand {

    public AbortUpgradeCommand(UpgradeModule module, VOUpgrade upgrade) : base(module, upgrade) {
    }

    protected override void ExecuteCommand() {
      _module.CurrentUpgrades.Remove(_upgrade);
    }

    protected override void AddTransferData(Dictionary<string, object> data) {
      base.AddTransferData(data);
    }

    public override string CommandName {
      get { return "abortUpgrade"; }
    }
  }
}
