namespace GalsaNia.Quatatia.Modules.Interaction
{
    /// <summary>
    /// Defines the type of an interaction
    /// </summary>
    public enum InteractionType
    {
        /// <summary>
        /// Implicit values run from 0 to 4 in declaration order, so reordering renumbers them.
        /// </summary>
        Drop,
        Click,
        Collide,
        DragOver,
        HeldDown
    }
}
