namespace GalsaNia.Core.Game.Entities.Modules
{
    /// <summary>How an entity is shown: its sprite/prefab name, the render layer ("Ground", "GameObject") and its render state.</summary>
    public interface IRenderModule : IGameEntityModule
    {
        string SpriteName { get; set; }

        string Layer { get; set; }

        string State { get; set; }
    }
}
