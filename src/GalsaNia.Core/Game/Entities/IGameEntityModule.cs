namespace GalsaNia.Core.Game.Entities
{
    /// <summary>A module that knows its entity: the entity sets Owner when the module is added.</summary>
    public interface IGameEntityModule
    {
        GameEntity Owner { get; set; }
    }
}
