namespace GalsaNia.Core.Game.Entities.Modules
{
    /// <summary>The spatial module of an entity shown outside the park (the UI's animals and avatars): one cell at its position.</summary>
    public class SimpleSpatialModule : SpatialModule
    {
        public SimpleSpatialModule(GameEntity owner) : base(owner)
        {
        }
    }
}
