using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Payment;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Extension
{
    /// <summary>
    /// Defines one park extension
    /// </summary>
    public interface IParkExtension
    {
        /// <summary>
        /// Gets the identifier
        /// </summary>
        MongoId id { get; }

        /// <summary>
        /// Gets the price
        /// </summary>
        IBasePrice Price { get; }

        /// <summary>
        /// Gets the level
        /// </summary>
        int Level { get; }

        /// <summary>
        /// Gets the width.
        /// </summary>
        /// <value>
        /// The width.
        /// </value>
        int Width { get; }

        /// <summary>
        /// Gets the height.
        /// </summary>
        /// <value>
        /// The height.
        /// </value>
        int Height { get; }

        /// <summary>
        /// Extensions which must be unlocked to be able to unlock this extension.
        /// </summary>
        List<string> PrevExtensions { get; }
        /// <summary>
        /// Gets the unlock position x coordinate.
        /// </summary>
        int CellX { get; }
        /// <summary>
        /// Gets the unlock position y coordinate.
        /// </summary>
        int CellY { get; }
        /// <summary>
        /// Gets the unlock position z coordinate.
        /// </summary>
        int CellZ { get; }
    }
}
