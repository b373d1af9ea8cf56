/*
 * Message carrying a game entity, an icon string and an optional base image string that is null
 * when omitted; private setters fix all three at construction.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.EntityHighlighting.Messages
{
    public class ShowEntityIconMessage : MessageBase
    {
        public ShowEntityIconMessage(object sender, GameEntity entity, string icon, string baseImage = null)
            : base(sender)
        {
            Entity = entity;
            Icon = icon;
            BaseImage = baseImage;
        }

        public GameEntity Entity { get; private set; }
        public string Icon { get; private set; }
        public string BaseImage { get; private set; }
    }
}
