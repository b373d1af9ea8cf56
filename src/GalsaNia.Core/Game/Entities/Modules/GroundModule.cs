namespace GalsaNia.Core.Game.Entities.Modules
{
    /// <summary>Marks an entity that covers the ground (a ground tile, an enclosure floor) and names its materials.</summary>
    public class GroundModule : IGameEntityModule
    {
        /// <summary>
        /// The entity this module is attached to.
        /// </summary>
        public GameEntity Owner { get; set; }

        /// <summary>
        /// The names of the ground materials this entity uses.
        /// </summary>
        public string MaterialName { get; set; }

        public string TransitionMaterialName { get; set; }
    }
}
