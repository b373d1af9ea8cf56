/*
 * Message carrying a sender and one game entity; Entity stays publicly settable after
 * construction.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;


namespace GalsaNia.Quatatia.EntityHighlighting.Messages
{
    public class HideEntityInfoMessage : MessageBase
    {
        public HideEntityInfoMessage(object sender, GameEntity entity)
            : base(sender)
        {
            Entity = entity;
        }

        public GameEntity Entity { get; set; }
    }
}
