/*
 * Bus message naming the entity whose upgrade just started. StartUpgradeRequest publishes it, and
 * UpgradesAvailableCondition refreshes its progress on it.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Upgrades.Messages
{
    public class UpgradeStartedMessage : MessageBase
    {
        public UpgradeStartedMessage(object sender, GameEntity entity) : base(sender)
        {
            Entity = entity;
        }

        public GameEntity Entity { get; private set; }
    }
}
