namespace GalsaNia.Quatatia.Modules.Minigames
{
    /// <summary>
    /// Enumeration which defines all different minigame types.
    /// </summary>
    public enum MinigameType
    {
        /// <summary>
        /// Balloons is 0; values follow declaration order.
        /// </summary>
        Balloons,
        HuntCrows,
        CatchAnimals
    }
}
