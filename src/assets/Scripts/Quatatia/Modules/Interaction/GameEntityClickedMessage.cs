/*
 * Bus message published by EntityInteractionModule on real clicks, naming the clicked entity; the
 * entity cannot be replaced after construction.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Interaction
{
    public class GameEntityClickedMessage : MessageBase
    {
        public GameEntityClickedMessage(object sender, GameEntity entity) : base(sender) {
            Entity = entity;
        }

        public GameEntity Entity
        {
            get;
            private set;
        }
    }
}
