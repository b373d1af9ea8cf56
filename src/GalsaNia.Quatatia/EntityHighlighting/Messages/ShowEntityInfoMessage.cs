/*
 * Message carrying a game entity and an info text; both are fixed at construction because the
 * setters are private.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.EntityHighlighting.Messages
{
    public class ShowEntityInfoMessage : MessageBase
    {
        public ShowEntityInfoMessage(object sender, GameEntity entity, string infoText)
            : base(sender)
        {
            Entity = entity;
            InfoText = infoText;
        }

        public GameEntity Entity { get; private set; }
        public string InfoText { get; private set; }
    }
}
