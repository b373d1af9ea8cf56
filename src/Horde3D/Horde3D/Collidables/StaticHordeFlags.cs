using System;

namespace Horde
{
    /// <summary>
    /// The flags the simulation itself relies on. Further flags ("Good", "Burning", ...) get free bits
    /// through <see cref="HordeFlags.Parse"/>.
    /// </summary>
    [Flags]
    public enum StaticHordeFlags
    {
        /// <summary>Barricades (the scene pairs motive bodies with these).</summary>
        Barricade = 1,
        /// <summary>Bodies that move and collide.</summary>
        Motive = 2,
        /// <summary>The name the body descriptions use for <see cref="Motive"/>.</summary>
        Body = Motive,
        /// <summary>Barricades that cut the navigation grid.</summary>
        Impassable = 4,
    }
}
