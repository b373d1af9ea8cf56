/*
 * A message that reports an entity and whether it is now fleeing (true) or has stopped fleeing
 * (false).
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Agents.Behaviours.Messages
{
    public class EntityFleeingChangedMessage : MessageBase
    {
        public GameEntity Entity { get; private set; }
        public bool Fleeing { get; private set; }

        public EntityFleeingChangedMessage(object sender, GameEntity entity, bool fleeing)
            : base(sender)
        {
            Entity = entity;
            Fleeing = fleeing;
        }
    }
}
