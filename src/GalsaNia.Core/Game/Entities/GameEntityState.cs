using System;

namespace GalsaNia.Core.Game.Entities
{
    /// <summary>
    /// The state of an entity. The game names the same state in several ways (a placed entity is "Visible",
    /// "Normal", "Interactable", "Idle", "Running", ...); those names share one value, the other states have a
    /// bit of their own so that they can be combined.
    /// </summary>
    [Flags]
    public enum GameEntityState
    {
        Default = 0,

        /// <summary>Placed in the park and working.</summary>
        Normal = 1,
        Visible = Normal,
        Interactable = Normal,
        Idle = Normal,
        Running = Normal,
        Live = Normal,
        Active = Normal,
        PLACED = Normal,
        EXISTING = Normal,

        /// <summary>Being placed or moved by the player.</summary>
        Placement = 1 << 1,
        Placing = Placement,
        Move = Placement,
        Non_Interactable = Placement,

        /// <summary>Placed, waiting for its construction to start.</summary>
        Ready = 1 << 2,

        Constructing = 1 << 3,
        UnderConstruction = Constructing,
        BUILDING = Constructing,

        Completed = 1 << 4,
        Whole = 1 << 5,
        Shape = 1 << 6,
        Reserved = 1 << 7,
        Passive = 1 << 8,
        Created = 1 << 9,
        Initialized = 1 << 10,
        TRANSPARENT = 1 << 11,
    }
}
