/*
 * Exposes the game entity held as Advisor3D for the hints module.
 */
using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Quatatia.Modules.Hints
{
    public interface IHintsManager
    {
        GameEntity Advisor3D { get; }
    }
}
