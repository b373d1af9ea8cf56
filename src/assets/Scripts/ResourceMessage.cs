/*
 * Bus message naming a resource key, optionally tied to a GameEntity; both repositories here send
 * it with the entity left null.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;

public class ResourceMessage : MessageBase
{
    public ResourceMessage(object sender, string spriteName, GameEntity entity = null) : base(sender)
    {
        SpriteName = spriteName;
        Entity = entity;
    }

    public string SpriteName { get; set; }

    public GameEntity Entity { get; set; }
}
