/*
 * Bus message carrying the game entity whose upgrade changed; the entity is set once in the
 * constructor and is read-only afterwards.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Upgrades.Scripts;

namespace GalsaNia.Quatatia.Modules.Upgrades
{
    public class UpgradeChangedMessage : MessageBase
    {
        public UpgradeChangedMessage(object sender, GameEntity entity) : base(sender)
        {
            Entity = entity;
        }

        public GameEntity Entity { get; private set; }
    }
}
