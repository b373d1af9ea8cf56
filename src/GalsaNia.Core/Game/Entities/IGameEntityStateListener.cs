namespace GalsaNia.Core.Game.Entities
{
    /// <summary>A module told by its entity whenever the entity's state changes.</summary>
    public interface IGameEntityStateListener
    {
        void OnEntityStateChanged(GameEntityState oldState, GameEntityState newState);
    }
}
