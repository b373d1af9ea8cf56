/*
 * Base for upgrade commands: it holds the module and the upgrade they act on and adds the shared
 * transfer fields.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Commands;

namespace GalsaNia.Quatatia.Modules.Upgrades.Commands {

  public abstract class AbstractUpgradeCommand : AbstractCommand {
    protected VOUpgrade _upgrade;
    protected UpgradeModule _module;

    public AbstractUpgradeCommand(UpgradeModule module, VOUpgrade upgrade) {
      _module = module;
      _upgrade = upgrade;
    }

    /// <summary>
    /// Uses Dictionary.Add, so a subclass that adds instance_id, upgrade_id or upgrade_target_type
    /// again would throw ArgumentException.
    /// </summary>
    protected override void AddTransferData(Dictionary<string, object> data) {
      data.Add("instance_id", _module.UpgradeTarget.Id);
      data.Add("upgrade_id", _upgrade.Template.Id);
      data.Add("upgrade_target_type", _module.UpgradeTargetType);
    }
  }
}
