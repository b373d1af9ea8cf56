/*
 * Bus message carrying the upgrade that just finished. FinishUpgradeCommand publishes it after
 * marking the upgrade done.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Upgrades
{
    public class UpgradeFinishedMessage : MessageBase
    {
        public UpgradeFinishedMessage(object sender, VOUpgrade upgrade)
            : base(sender)
        {
            Upgrade = upgrade;
        }

        public VOUpgrade Upgrade { get; private set; }
    }
}
