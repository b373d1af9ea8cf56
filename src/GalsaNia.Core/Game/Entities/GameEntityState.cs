using System;

namespace GalsaNia.Core.Game.Entities
{
    /// <summary>
    /// The state of an entity. The game names the same state in several ways: a placed entity is "Visible",
    /// "Interactable", "Idle", "Running", "Whole", "Completed", "Initialized" (an agent that StayOnPathBehaviour put
    /// back on the paths walks on), "Default" (a building done: EntityConstructionModule drops its construction look,
    /// BreedingBuildingModule shows its pins), "UnderConstruction" (what CreateEntityCommand makes a new entity:
    /// a construction it starts is its EntityConstructionModule's, whose listeners tell it apart from the state) ...; a new entity is "Created" until its factory places it; one the player is moving is "Non_Interactable", "Placement", "Move",
    /// "Normal" (the render component follows only its moves). Those names share one value, the other states have
    /// a bit of their own so that they can be combined.
    /// </summary>
    [Flags]
    public enum GameEntityState
    {
        /// <summary>Placed in the park and working.</summary>
        Visible = 1,
        Default = Visible,
        Interactable = Visible,
        Idle = Visible,
        Running = Visible,
        Live = Visible,
        Active = Visible,
        PLACED = Visible,
        EXISTING = Visible,
        Whole = Visible,
        Completed = Visible,
        Initialized = Visible,
        UnderConstruction = Visible,

        /// <summary>Being placed or moved by the player.</summary>
        Placement = 1 << 1,
        Placing = Placement,
        Move = Placement,
        Non_Interactable = Placement,
        Normal = Placement,

        /// <summary>Placed, waiting for its construction to start.</summary>
        Ready = 1 << 2,

        Constructing = 1 << 3,
        BUILDING = Constructing,

        Shape = 1 << 6,
        Reserved = 1 << 7,
        Passive = 1 << 8,
        Created = 1 << 9,
        TRANSPARENT = 1 << 11,
    }
}
