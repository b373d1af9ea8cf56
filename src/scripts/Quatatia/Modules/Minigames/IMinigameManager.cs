namespace GalsaNia.Quatatia.Modules.Minigames
{
    /// <summary>
    /// Manager that takes care of minigames.
    /// </summary>
    public interface IMinigameManager
    {
        /// <summary>
        /// Starts a random minigame.
        /// </summary>
        /// <param name="host">The minigame host.</param>
        IMinigame StartRandomMinigame(IMinigameHost host);
    }
}
