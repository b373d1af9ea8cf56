using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Quatatia.Modules.Enclosures
{
    /// <summary>
    /// A module of an entity that lives inside an enclosure; the enclosure's container sets
    /// <see cref="EnclosureEntity"/> when the entity is registered in it and clears it when removed.
    /// </summary>
    public interface IEnclosureObjectModule
    {
        GameEntity EnclosureEntity { get; set; }
    }
}
